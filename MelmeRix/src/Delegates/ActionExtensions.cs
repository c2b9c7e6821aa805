using System;

namespace MelmeRix.Delegates
{
	/// <summary>
	/// In C#, you can partially construct (partial function application, currying, etc.) anonymous delegates (as well as lambda expression delegates). 
	/// <para />
	/// This class is just to handle the case where it is more desirable to pass in one or more tuples. 
	/// For example, if you wanted to accumulate the arguments to some delegate into a collection, pass the tuple into a method (on another thread) 
	/// to dequeue and then process one at a time.
	/// </summary>
	public static class ActionExtensions
	{
		public static void InvokeEx<T1, T2>(this Action<T1, T2> action, Tuple<T1, T2> tuple)
		{
			action(tuple.Item1, tuple.Item2);
		}

		public static void InvokeEx<T1, T2, T3>(this Action<T1, T2, T3> action, Tuple<T1, T2, T3> tuple)
		{
			action(tuple.Item1, tuple.Item2, tuple.Item3);
		}

		public static void InvokeEx<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, Tuple<T1, T2, T3, T4> tuple)
		{
			action(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4);
		}

		public static void InvokeEx<T1, T2, T3, T4, T5>(this Action<T1, T2, T3, T4, T5> action, Tuple<T1, T2, T3, T4, T5> tuple)
		{
			action(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5);
		}

		public static void InvokeEx<T1, T2, T3, T4, T5, T6>(this Action<T1, T2, T3, T4, T5, T6> action, Tuple<T1, T2, T3, T4, T5, T6> tuple)
		{
			action(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5, tuple.Item6);
		}

		public static void InvokeEx<T1, T2, T3, T4, T5, T6, T7>(this Action<T1, T2, T3, T4, T5, T6, T7> action, Tuple<T1, T2, T3, T4, T5, T6, T7> tuple)
		{
			action(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5, tuple.Item6, tuple.Item7);
		}
	}

}
