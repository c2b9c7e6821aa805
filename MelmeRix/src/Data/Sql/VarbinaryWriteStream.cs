/*
 * Writes a varbinary cell in a row chosen by key as a forward-only stream, sending each Write
 * straight to the database as an UPDATE. The first non-empty write replaces the cell with its
 * chunk. Later writes append with the column's .WRITE method, whose NULL offset means append at
 * the end. _Offset records the bytes written so far and decides which form is used. The connection
 * opens lazily on the first write, and Dispose closes it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix.Data.Sql {
    public class VarbinaryWriteStream : Stream {
        #region Creators
        public static VarbinaryWriteStream Create(string connectionString, string tableName, string binaryColumnName, string keyColumnName, object keyColumnValue) {
            return new VarbinaryWriteStream(connectionString, tableName, binaryColumnName, keyColumnName, keyColumnValue);
        }
        /// <summary>
        /// Does no I/O, so it wraps the synchronous construction in an already-completed task.
        /// </summary>
        public static Task<VarbinaryWriteStream> CreateAsync(string connectionString, string tableName, string binaryColumnName, string keyColumnName, object keyColumnValue) {
            return Task.FromResult(new VarbinaryWriteStream(connectionString, tableName, binaryColumnName, keyColumnName, keyColumnValue));
        }
        #endregion

        #region Fields
        /// <summary>
        /// Opened on the first Write rather than at construction.
        /// </summary>
        private readonly SqlConnection _Connection;
        private readonly string _TableName;
        private readonly string _BinaryColumnName;
        private readonly string _KeyColumnName;
        private readonly object _KeyColumnValue;
        #endregion

        #region Constructors
        private VarbinaryWriteStream(string connectionString, string tableName, string binaryColumnName, string keyColumnName, object keyColumnValue) {
            _Connection = new SqlConnection(connectionString);
            _TableName = tableName;
            _BinaryColumnName = binaryColumnName;
            _KeyColumnName = keyColumnName;
            _KeyColumnValue = keyColumnValue;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Total bytes sent so far. 0 means the next write replaces the cell instead of appending.
        /// </summary>
        private long _Offset;
        #endregion

        /// <summary>
        /// Brackets a name and doubles any ']' inside it, so "a]b" becomes "[a]]b]" and null
        /// becomes "[]".
        /// </summary>
        private static string QuoteName(string name) {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Returns the array itself when the slice covers all of it, which avoids a copy, and also
        /// for null or out-of-range arguments. Otherwise it copies the slice, so a 10-byte buffer
        /// with index 2 and count 3 yields a new 3-byte array.
        /// </summary>
        private static byte[] GetChunk(byte[] buffer, int index, int count) {
            if(buffer == null || index < 0 || count < 0 || index + count > buffer.Length || (index == 0 && count == buffer.Length)) {
                return buffer;
            }

            var chunk = new byte[count];
            Buffer.BlockCopy(buffer, index, chunk, 0, count);

            return chunk;
        }

        #region Overrides of Stream
        /// <summary>
        /// Each call runs one UPDATE immediately, so there is nothing left to flush. If the key
        /// matches no row, the UPDATE changes nothing.
        /// </summary>
        public override void Write(byte[] buffer, int index, int count) {
            if(_Connection.State != ConnectionState.Open) {
                _Connection.Open();
            }
            // The first chunk must be a plain assignment, because .WRITE cannot append to a NULL
            // cell. A zero-length first write leaves _Offset at 0, so the next write still
            // replaces the cell.
            if(_Offset == 0) {
                var updateTextCommand = new SqlCommand(
                    "UPDATE [dbo]." + QuoteName(_TableName) + "\r\n" +
                    "                                                    SET " + QuoteName(_BinaryColumnName) + " = @firstchunk \r\n" +
                    "                                                WHERE " + QuoteName(_KeyColumnName) + " = @id",
                    _Connection) {
                        Parameters = { new SqlParameter("@firstchunk", GetChunk(buffer, index, count)), new SqlParameter("@id", _KeyColumnValue) }
                    };
                updateTextCommand.ExecuteNonQuery();

                // For example, a first write of 4096 bytes sets the cell to those bytes and
                // _Offset to 4096.
                _Offset = count;
            } else {
                // With a NULL offset, .WRITE appends @chunk to the existing value and ignores
                // @length. A following 100-byte write therefore makes the cell 4196 bytes long.
                var updateTextCommand = new SqlCommand(
                    "UPDATE [dbo]." + QuoteName(_TableName) + "\r\n" +
                    "                                                SET " + QuoteName(_BinaryColumnName) + ".WRITE(@chunk, NULL, @length)\r\n" +
                    "                                            WHERE " + QuoteName(_KeyColumnName) + " = @id",
                    _Connection) {
                        Parameters = { new SqlParameter("@chunk", GetChunk(buffer, index, count)), new SqlParameter("@length", count), new SqlParameter("@id", _KeyColumnValue) }
                    };
                updateTextCommand.ExecuteNonQuery();

                _Offset += count;
            }
        }

        /// <summary>
        /// Async twin of Write with the same replace-then-append rule. The token is passed to
        /// opening the connection and to each command.
        /// </summary>
        public override async Task WriteAsync(byte[] buffer, int index, int count, CancellationToken cancellationToken) {
            if(_Connection.State != ConnectionState.Open) {
                await _Connection.OpenAsync(cancellationToken);
            }

            if(_Offset == 0) {
                var updateTextCommand = new SqlCommand(
                    "UPDATE [dbo]." + QuoteName(_TableName) + "\r\n" +
                    "                                                    SET " + QuoteName(_BinaryColumnName) + " = @firstchunk \r\n" +
                    "                                                WHERE " + QuoteName(_KeyColumnName) + " = @id",
                    _Connection) {
                        Parameters = { new SqlParameter("@firstchunk", GetChunk(buffer, index, count)), new SqlParameter("@id", _KeyColumnValue) }
                    };
                await updateTextCommand.ExecuteNonQueryAsync(cancellationToken);

                _Offset = count;
            } else {
                var updateTextCommand = new SqlCommand(
                    "UPDATE [dbo]." + QuoteName(_TableName) + "\r\n" +
                    "                                                SET " + QuoteName(_BinaryColumnName) + ".WRITE(@chunk, NULL, @length)\r\n" +
                    "                                            WHERE " + QuoteName(_KeyColumnName) + " = @id",
                    _Connection) {
                        Parameters = { new SqlParameter("@chunk", GetChunk(buffer, index, count)), new SqlParameter("@length", count), new SqlParameter("@id", _KeyColumnValue) }
                    };
                await updateTextCommand.ExecuteNonQueryAsync(cancellationToken);

                _Offset += count;
            }
        }

        public override bool CanRead => false;

        public override bool CanWrite => true;

        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotImplementedException();
        }

        public override bool CanSeek => false;

        /// <summary>
        /// Left empty because every Write has already been sent to the database.
        /// </summary>
        public override void Flush() {
            
        }

        public override long Length {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Reports the bytes written so far.
        /// </summary>
        public override long Position { get { return _Offset; } set { throw new NotImplementedException(); } }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotImplementedException();
        }

        public override void SetLength(long value) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Closes the connection, which may never have been opened if nothing was written.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                _Connection.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
