/*
 * Exposes a single varbinary cell as a forward-only readable stream. Create or CreateAsync builds
 * the instance and must run Prepare or PrepareAsync before returning, because that step opens the
 * connection, reads the value's byte length and opens a sequential reader whose column stream
 * serves every Read. Position counts the bytes handed out so far, and Length is the DATALENGTH
 * taken up front. Disposing releases the reader and the connection together.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix.Data.Sql {
    public class VarbinaryReadStream : Stream {
        /// <summary>
        /// Runs Prepare before returning, so callers never receive a stream without an open reader.
        /// </summary>
        public static VarbinaryReadStream Create(string connectionString, string tableName, string binaryColumnName, string keyColumnName, object keyColumnValue) {
            var stream = new VarbinaryReadStream(connectionString, tableName, binaryColumnName, keyColumnName, keyColumnValue);

            stream.Prepare();

            return stream;
        }

        public static async Task<VarbinaryReadStream> CreateAsync(string connectionString, string tableName, string binaryColumnName, string keyColumnName, object keyColumnValue) {
            var stream = new VarbinaryReadStream(connectionString, tableName, binaryColumnName, keyColumnName, keyColumnValue);

            await stream.PrepareAsync();

            return stream;
        }

        #region Fields
        private readonly SqlConnection _Connection;
        private readonly string _TableName;
        private readonly string _BinaryColumnName;
        private readonly string _KeyColumnName;
        private readonly object _KeyColumnValue;
        #endregion

        #region Constructors
        private VarbinaryReadStream(string connectionString, string tableName, string binaryColumnName, string keyColumnName, object keyColumnValue) {
            _Connection = new SqlConnection(connectionString);
            _TableName = tableName;
            _BinaryColumnName = binaryColumnName;
            _KeyColumnName = keyColumnName;
            _KeyColumnValue = keyColumnValue;
        }
        #endregion

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket so it stays a single
        /// identifier. For example, "a]b" becomes "[a]]b]", and null becomes "[]".
        /// </summary>
        private static string QuoteName(string name) {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// The key value travels as a parameter, and only the table and column names are spliced
        /// into the SQL text, through QuoteName. The length query runs first because the sequential
        /// reader opened afterwards keeps the connection busy.
        /// </summary>
        private void Prepare() {
            if(_Connection.State != ConnectionState.Open) {
                _Connection.Open();
            }

            // first get the length
            var lengthCommand = new SqlCommand("SELECT DATALENGTH(" + QuoteName(_BinaryColumnName) + ") FROM " + QuoteName(_TableName) + " WHERE " + QuoteName(_KeyColumnName) + " = @key", _Connection) {
                Parameters = { new SqlParameter("key", _KeyColumnValue) }
            };

            // ExecuteScalar returns null when no row matches and DBNull when the column is NULL.
            // Neither passes the type check below, so _Length stays 0.
            var lengthResult = lengthCommand.ExecuteScalar();

            if(lengthResult is int || lengthResult is long) {
                _Length = Convert.ToInt64(lengthResult);
            }

            // now open a handle to the binary field
            var varBinaryCommand = new SqlCommand(
                "SELECT TOP 1 " + QuoteName(_BinaryColumnName) + "\r\n" +
                "                                    FROM [dbo]." + QuoteName(_TableName) + "\r\n" +
                "                                    WHERE " + QuoteName(_KeyColumnName) + " = @id", _Connection);
            varBinaryCommand.Parameters.Add(new SqlParameter("@id", _KeyColumnValue));

            // SequentialAccess lets GetStream read the value in pieces rather than loading it
            // whole. CloseConnection ties the connection's lifetime to the reader.
            _SqlReader = varBinaryCommand.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow | CommandBehavior.SequentialAccess | CommandBehavior.CloseConnection);

            _SqlReader.Read();

            _VarbinaryStream = _SqlReader.GetStream(0);
        }

        /// <summary>
        /// Async twin of Prepare, with the same two queries in the same order.
        /// </summary>
        private async Task PrepareAsync() {
            if(_Connection.State != ConnectionState.Open) {
                await _Connection.OpenAsync();
            }

            // first get the length
            var lengthCommand = new SqlCommand("SELECT DATALENGTH(" + QuoteName(_BinaryColumnName) + ") FROM " + QuoteName(_TableName) + " WHERE " + QuoteName(_KeyColumnName) + " = @key", _Connection) {
                Parameters = { new SqlParameter("key", _KeyColumnValue) }
            };

            var lengthResult = await lengthCommand.ExecuteScalarAsync();

            if(lengthResult is int || lengthResult is long) {
                _Length = Convert.ToInt64(lengthResult);
            }

            // now open a handle to the binary field
            var varBinaryCommand = new SqlCommand(
                "SELECT TOP 1 " + QuoteName(_BinaryColumnName) + "\r\n" +
                "                                    FROM [dbo]." + QuoteName(_TableName) + "\r\n" +
                "                                    WHERE " + QuoteName(_KeyColumnName) + " = @id", _Connection);
            varBinaryCommand.Parameters.Add(new SqlParameter("@id", _KeyColumnValue));

            _SqlReader = await varBinaryCommand.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SingleRow | CommandBehavior.SequentialAccess | CommandBehavior.CloseConnection);

            await _SqlReader.ReadAsync();

            _VarbinaryStream = _SqlReader.GetStream(0);
        }

        #region Fields
        private SqlDataReader _SqlReader;
        private Stream _VarbinaryStream;
        /// <summary>
        /// Bytes returned so far, reported as Position.
        /// </summary>
        private long _Offset;
        /// <summary>
        /// DATALENGTH of the cell in bytes, or 0 when it could not be read as int or long.
        /// </summary>
        private long _Length;
        #endregion

        #region Overrides of Stream

        /// <summary>
        /// Passes straight through to the column stream. _Offset only grows by the bytes actually
        /// read, so a 0 at the end of data leaves it unchanged.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) {
            var result = _VarbinaryStream.Read(buffer, offset, count);

            if(result > 0) {
                _Offset += result;
            }

            return result;
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
            var result = await _VarbinaryStream.ReadAsync(buffer, offset, count, cancellationToken);

            if(result > 0) {
                _Offset += result;
            }

            return result;
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;

        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotImplementedException();
        }

        public override bool CanSeek => false;

        public override void Flush() {
            throw new NotImplementedException();
        }

        public override long Length => _Length;

        public override long Position { get { return _Offset; } set { throw new NotImplementedException(); } }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotImplementedException();
        }

        public override void SetLength(long value) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// _SqlReader is null if Prepare failed before opening the reader. The connection is
        /// disposed separately in any case.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                _SqlReader?.Dispose();
                _Connection.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
