/*
 * Exercises the Basis base class through small nested models. The tests cover change notification
 * worked out from getters and DependsOn attributes, sums over a child collection, validator
 * methods feeding the error interfaces, and commands built from methods. Each model keeps its
 * values through Set; the tests then subscribe, change values, and assert on the recorded event
 * names, errors or command state. Async command tests poll IsExecuting with short delays rather
 * than awaiting the command, and one test runs a probe in a second application domain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Validation;
using Xunit;

namespace MelmeRix.Tests
{
	public class BasisTests
	{
		/// <summary>
		/// Person mixes the dependency cases. Full and Both depend only on what their getters read.
		/// Label adds NameArabic to its getter's Name through DependsOn. Stamp reads the _Age field
		/// directly and is tied to Age by DependsOn. The tests expect its three validators' results
		/// under Age, Name and Last.
		/// </summary>
		private sealed class Person : Basis
		{
			private string _First, _Last, _Name, _NameArabic;
			private int _Age;
			public string First { get => _First; set => Set(ref _First, value); }
			public string Last { get => _Last; set => Set(ref _Last, value); }
			public string Full => First + " " + Last;
			public string Name { get => _Name; set => Set(ref _Name, value); }
			public string NameArabic { get => _NameArabic; set => Set(ref _NameArabic, value); }
			public string Both => Name + " / " + NameArabic;
			[DependsOn("NameArabic")]
			public string Label => Name;
			[DependsOn("Age")]
			public int Stamp => _Age * 2;
			public int Age { get => _Age; set => Set(ref _Age, value); }

			[Validator("Age")]
			private void CheckAge(DataValidationScope<int> scope)
			{
				if (scope.Value < 18) scope.Error("Too young");
			}

			[Validator]
			private void ValidateName(DataValidationScope<string> scope)
			{
				if (String.IsNullOrEmpty(scope.Value)) scope.Error("Name required");
			}

			/// <summary>
			/// Only the second scope gets the warning, so equal First and Last give a warning under
			/// Last; the null check stops two unset names from warning.
			/// </summary>
			[Validator]
			private void CheckBoth(DataValidationScope<string> first, DataValidationScope<string> last)
			{
				if (first.Value != null && first.Value == last.Value) last.Warning("Same as first");
			}

			/// <summary>
			/// Gives the tests a way to call ValidateAll; it returns false while any error remains.
			/// </summary>
			public bool Check() => ValidateAll();
		}

		private sealed class Line : Basis
		{
			private decimal _Price;
			public decimal Price { get => _Price; set => Set(ref _Price, value); }
		}

		private sealed class Order : Basis
		{
			public ObservableCollection<Line> Lines { get; } = new ObservableCollection<Line>();
			public decimal Total => Lines.Sum(x => x.Price);
		}

		private static List<string> Record(INotifyPropertyChanged source)
		{
			var raised = new List<string>();
			source.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
			return raised;
		}

		[Fact]
		public void DependentPropertiesAreNotifiedFromTheGetterAndDependsOn()
		{
			var person = new Person();
			var raised = Record(person);

			person.First = "Ali";
			// Exact order: the changed property is raised before its dependent Full.
			Assert.Equal(new[] { "First", "Full" }, raised);

			raised.Clear();
			person.Name = "Ali";
			// Name feeds both Both and Label, so three names are raised; sorting makes the check
			// ignore their order.
			Assert.Equal(new[] { "Both", "Label", "Name" }, raised.OrderBy(x => x));

			raised.Clear();
			person.NameArabic = "علي";
			Assert.Contains("Both", raised);

			raised.Clear();
			person.Age = 20;
			Assert.Equal(new[] { "Age", "Stamp" }, raised);

			raised.Clear();
			// Setting the same value again raises nothing, so Set compares before notifying.
			person.Age = 20;
			Assert.Empty(raised);
		}

		[Fact]
		public void SumOverACollectionIsNotifiedOnAddAndOnItemChange()
		{
			var order = new Order();
			var raised = Record(order);

			var line = new Line { Price = 2 };
			order.Lines.Add(line);
			Assert.Contains("Total", raised);

			raised.Clear();
			line.Price = 5;
			Assert.Equal(new[] { "Total" }, raised);
			Assert.Equal(5, order.Total);
		}

		[Fact]
		public void ValidatorsFillErrorsAndErrorInterfaces()
		{
			var person = new Person { Name = "Ali", Age = 30 };
			var changed = new List<string>();
			((INotifyDataErrorInfo)person).ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

			// The setter runs CheckAge at once, and the error then shows in GetErrors, the
			// IDataErrorInfo indexer, HasErrors, IsValid, ErrorsChanged and ValidationState alike.
			person.Age = 10;
			Assert.Equal("Too young", person.GetErrors("Age").Single().ToString());
			Assert.Equal("Too young", ((IDataErrorInfo)person)["Age"]);
			Assert.True(((INotifyDataErrorInfo)person).HasErrors);
			Assert.False(person.IsValid);
			Assert.Contains("Age", changed);
			Assert.True(person.ValidationState["Age"].HasErrors);

			// GetErrors hands back a snapshot: the collection taken here still holds the old error
			// after Age becomes valid.
			var earlier = person.GetErrors("Age");
			person.Age = 40;
			Assert.Empty(person.GetErrors("Age"));
			Assert.Single(earlier);
			Assert.True(person.IsValid);
		}

		[Fact]
		public void ValidateAllRunsEveryValidatorOnceWithoutPilingUp()
		{
			var person = new Person { First = "A", Last = "A", Age = 30 };

			Assert.False(person.Check());
			// A second run still leaves one entry per property, as the Single checks below show,
			// so each run replaces earlier results instead of adding to them.
			Assert.False(person.Check());
			Assert.Equal("Name required", person.GetErrors("Name").Single().ToString());
			Assert.True(person.GetErrors("Last").Single().IsWarning);
			Assert.Empty(person.GetErrors("Age"));
			// An unknown property yields an empty sequence rather than null; Cast would throw on
			// null.
			Assert.Empty(((INotifyDataErrorInfo)person).GetErrors("Nothing").Cast<object>());

			person.Name = "Ali";
			// The warning under Last is still present here, yet Check returns true, so only errors
			// make ValidateAll fail.
			Assert.True(person.Check());
		}

		/// <summary>
		/// Editor shows each way a command gets its CanExecute: a CanSave method paired with Save,
		/// a property named in the attribute for Publish, and an async CanSend. Its async methods
		/// show how token, progress and message parameters are supplied.
		/// </summary>
		private sealed class Editor : Basis
		{
			private bool _IsDirty;
			public int Saved;
			public bool IsDirty { get => _IsDirty; set => Set(ref _IsDirty, value); }
			public readonly TaskCompletionSource<bool> Started = new TaskCompletionSource<bool>();

			[Command]
			public void Save() => Saved++;

			public bool CanSave() => IsDirty;

			[Command(CanExecute = nameof(IsDirty))]
			public void Publish(object parameter) => Saved += (int)parameter;

			[Command]
			public async Task LoadAsync(CancellationToken token, IProgress<double> progress, IProgress<string> messages)
			{
				progress.Report(0.5);
				messages.Report("Loading");
				Started.SetResult(true);
				await Task.Delay(Timeout.Infinite, token);
			}

			public readonly TaskCompletionSource<bool> StepGate = new TaskCompletionSource<bool>();

			/// <summary>
			/// Progress is reported before the first await, so it is visible as soon as Execute
			/// returns. The gate lets the test cancel first and only then reach
			/// ThrowIfCancellationRequested.
			/// </summary>
			[Command]
			public async Task StepAsync(CancellationToken token, IProgress<double> progress)
			{
				progress.Report(0.5);
				await StepGate.Task;
				token.ThrowIfCancellationRequested();
			}

			public bool SendAllowed;

			[Command]
			public void Send() => Saved += 100;

			public async Task<bool> CanSend()
			{
				await Task.Yield();
				return SendAllowed;
			}

			[Command]
			public async Task FailAsync()
			{
				await Task.Yield();
				throw new InvalidOperationException("boom");
			}
		}

		[Fact]
		public void CommandsAreMadeFromMethods()
		{
			var editor = new Editor();
			var save = editor.Commands["Save"];

			// IsDirty starts false, so CanSave refuses and the Execute below leaves Saved at 0.
			// After IsDirty is set, Save adds 1 and Publish adds its parameter 10, giving 11.
			Assert.False(save.CanExecute(null));
			save.Execute();
			Assert.Equal(0, editor.Saved);

			editor.IsDirty = true;
			save.Execute();
			editor.Commands["Publish"].Execute(10);
			Assert.Equal(11, editor.Saved);
			Assert.Null(editor.Commands["Missing"]);
		}

		/// <summary>
		/// Derives from MarshalByRefObject so the test can create it inside another application
		/// domain and call it through a proxy; RaisedByRefresh runs wholly in that domain.
		/// </summary>
		private sealed class CanExecuteChangedProbe : MarshalByRefObject
		{
			public bool RaisedByRefresh()
			{
				var raised = new List<object>();
				var plain = new ComponentModel.DelegateCommand(() => { });
				var save = new Editor().Commands["Save"];
				plain.CanExecuteChanged += (s, e) => raised.Add(s);
				save.CanExecuteChanged += (s, e) => raised.Add(s);

				// The sender list must be exactly plain then save, so each RefreshCanExecute
				// raised CanExecuteChanged once with its own command as sender.
				plain.RefreshCanExecute();
				save.RefreshCanExecute();
				return raised.SequenceEqual(new object[] { plain, save });
			}
		}

		[Fact]
		public void CanExecuteChangedIsRaisedByRefreshCanExecuteFromAnyWorkingFolder()
		{
			// a new application domain subscribes first, from another working folder
			var folder = Environment.CurrentDirectory;
			Environment.CurrentDirectory = System.IO.Path.GetTempPath();
			var domain = AppDomain.CreateDomain("commands", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				var probe = (CanExecuteChangedProbe)domain.CreateInstanceAndUnwrap(typeof(CanExecuteChangedProbe).Assembly.FullName, typeof(CanExecuteChangedProbe).FullName);
				Assert.True(probe.RaisedByRefresh());
			}
			finally
			{
				AppDomain.Unload(domain);
				Environment.CurrentDirectory = folder;
			}
		}

		[Fact]
		public void AsyncCanExecuteAnswersTheCommand()
		{
			UiThread.Run(async () =>
			{
				var editor = new Editor();
				var send = editor.Commands["Send"];
				var changed = new TaskCompletionSource<bool>();
				send.CanExecuteChanged += (s, e) => changed.TrySetResult(true);

				send.Execute();
				await changed.Task;
				send.Execute();
				Assert.Equal(0, editor.Saved);

				editor.SendAllowed = true;
				changed = new TaskCompletionSource<bool>();
				send.Execute();
				await changed.Task;
				send.Execute();
				// 100 rather than 200 shows that only one of these two calls ran Send.
				Assert.Equal(100, editor.Saved);
			});
		}

		private sealed class Contact : Basis
		{
			private string _Phone = "1", _Mobile = "2";
			public string Phone { get => _Phone; set => Set(ref _Phone, value); }
			public string Mobile { get => _Mobile; set => Set(ref _Mobile, value); }

			/// <summary>
			/// One method covers two properties. Each property gets its own scope, so an empty
			/// Phone puts an error under Phone only.
			/// </summary>
			[Validator("Phone", "Mobile")]
			private void Filled(DataValidationScope<string> scope)
			{
				if (String.IsNullOrEmpty(scope.Value)) scope.Error("Required");
			}
		}

		/// <summary>
		/// Plain auto-properties bypass Set, so nothing here validates on change; CheckAsync calls
		/// the validator directly.
		/// </summary>
		private sealed class AsyncContact : Basis
		{
			public string Phone { get; set; } = "";
			public string Mobile { get; set; } = "2";

			[Validator("Phone", "Mobile")]
			private async Task Filled(DataValidationScope<string> scope)
			{
				await Task.Yield();
				if (String.IsNullOrEmpty(scope.Value)) scope.Error("Required");
			}

			public Task CheckAsync()
			{
				var validator = Metadata.GetValidators().Single();
				// Builds one string scope per property the validator names, from that property's
				// current value and name, then awaits the async method with all of them.
				return validator.InvokeWithScopesAsync(this, validator.ForProperties.ToDictionary(x => x, x => (IDataValidationScope)new DataValidationScope<string>(this, (string)x.GetValue(this), x.Name)));
			}
		}

		[Fact]
		public async Task AValidatorNamingSeveralPropertiesChecksEach()
		{
			var contact = new Contact();
			contact.Phone = "";
			Assert.Equal("Required", contact.GetErrors("Phone").Single().ToString());
			Assert.Empty(contact.GetErrors("Mobile"));

			contact.Phone = "1";
			contact.Mobile = "";
			Assert.Empty(contact.GetErrors("Phone"));
			Assert.Equal("Required", contact.GetErrors("Mobile").Single().ToString());

			var other = new AsyncContact();
			await other.CheckAsync();
			Assert.Equal("Required", other.GetErrors("Phone").Single().ToString());
			Assert.Empty(other.GetErrors("Mobile"));
		}

		[Fact]
		public async Task AsyncCommandsReportProgressAndCancel()
		{
			var editor = new Editor();
			var load = editor.Commands["Load"];
			// The trailing Async is dropped from the key, and both keys give the same command
			// object.
			Assert.Same(load, editor.Commands["LoadAsync"]);
			Assert.True(load.SupportsCancellation && load.SupportsProgress && load.SupportsMessages);

			load.Execute();
			await editor.Started.Task;
			Assert.True(load.IsExecuting);
			Assert.True(editor.Commands.AreAnyCommandsExecuting);
			Assert.False(load.CanExecute(null));
			Assert.Equal(0.5, load.Progress);
			Assert.Equal("Loading", load.Message);

			load.Cancel();
			for (var i = 0; i < 100 && load.IsExecuting; i++) await Task.Delay(10);
			Assert.False(load.IsExecuting);
			// Ending a run resets Progress to 0, and a cancellation is not kept as LastException.
			Assert.Equal(0, load.Progress);
			Assert.Null(load.LastException);

			var step = editor.Commands["Step"];
			step.Execute();
			// No await is needed: StepAsync reported 0.5 before its first await, while Execute was
			// still running it.
			Assert.Equal(0.5, step.Progress);
			step.Cancel();
			// Cancel comes before the gate opens, so the method's own ThrowIfCancellationRequested
			// ends the run.
			editor.StepGate.SetResult(true);
			for (var i = 0; i < 100 && step.IsExecuting; i++) await Task.Delay(10);
			Assert.Equal(0, step.Progress);
			Assert.Null(step.LastException);

			var fail = editor.Commands["Fail"];
			fail.Execute();
			// Waits until the failure is recorded and the run has ended; the exception thrown
			// after Task.Yield lands in LastException.
			for (var i = 0; i < 100 && (fail.LastException == null || fail.IsExecuting); i++) await Task.Delay(10);
			Assert.Equal("boom", fail.LastException.Message);
			Assert.False(fail.IsExecuting);
		}
	}
}
