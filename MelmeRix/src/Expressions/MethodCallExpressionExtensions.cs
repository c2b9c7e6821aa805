/*
 * Returns the name of the method called in an expression, taken either from a MethodCallExpression
 * itself or from the body of a lambda such as () => obj.Run() or x => x.Run().
 */
using System;
using System.Linq.Expressions;

namespace MelmeRix.Expressions
{
    public static class MethodCallExpressionExtensions
    {
        public static String GetMethodName(this MethodCallExpression expression)
        {
            Validation.ArgumentValidation.VerifyNotNull(expression, "expression");

            return expression.Method.Name;
        }

        public static String GetMethodName(this Expression<Action> expression)
        {
            Validation.ArgumentValidation.VerifyNotNull(expression, "expression");

            // This is a direct cast, so a body that is not a method call, such as a property
            // access, throws InvalidCastException; the generic overloads behave the same way.
            var methodCall = (MethodCallExpression)expression.Body;
            return methodCall.Method.Name;
        }

        public static String GetMethodName<T>(this Expression<Action<T>> expression)
        {
            Validation.ArgumentValidation.VerifyNotNull(expression, "expression");

            var methodCall = (MethodCallExpression)expression.Body;
            return methodCall.Method.Name;
        }

        public static String GetMethodName<T>(this Expression<Func<T>> expression)
        {
            Validation.ArgumentValidation.VerifyNotNull(expression, "expression");

            var methodCall = (MethodCallExpression)expression.Body;
            return methodCall.Method.Name;
        }
    }
}
