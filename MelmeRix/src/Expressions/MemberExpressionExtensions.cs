/*
 * Extracts member information from lambda expressions whose body is a field or property access,
 * such as () => obj.Name or x => x.Address.City, and turns such lambdas into compiled getters and
 * setters. The Expression<...> overloads unwrap the lambda body. For the path methods they then
 * delegate to the MemberExpression overloads, which follow the chain of Expression links from the
 * outermost access back to its root. The setters reuse the lambda body as the target of an
 * assignment, so that body must be a writable field or property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MelmeRix.Linq;

namespace MelmeRix.Expressions
{
    /// <summary>
    /// Some helpful methods for processing expressions related to class members (both fields and properties).
    /// </summary>
    public static class MemberExpressionExtensions
    {
        public static String GetMemberName(this MemberExpression expression)
        {
            Validation.ArgumentValidation.VerifyNotNull(expression, "expression");

            return expression.Member.Name;
        }

        public static String GetMemberName<T>(this Expression<Func<T>> memberExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            // This is a direct cast, so a body that is not a member access, such as a method call
            // or a conversion node, throws InvalidCastException; the other overloads that cast the
            // body behave the same way.
            var expression = (MemberExpression)memberExpression.Body;
            return expression.Member.Name;
        }

        public static String GetMemberName<TInstance, TMember>(this Expression<Func<TInstance, TMember>> memberExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            var expression = (MemberExpression)memberExpression.Body;
            return expression.Member.Name;
        }

        public static MemberInfo GetMember(this MemberExpression expression)
        {
            Validation.ArgumentValidation.VerifyNotNull(expression, "expression");

            return expression.Member;
        }

        public static MemberInfo GetMember<T>(this Expression<Func<T>> memberExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            var expression = (MemberExpression)memberExpression.Body;
            return expression.Member;
        }

        public static MemberInfo GetMember<TInstance, TMember>(this Expression<Func<TInstance, TMember>> memberExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            var expression = (MemberExpression)memberExpression.Body;
            return expression.Member;
        }

        public static IEnumerable<MemberInfo> GetMembersFullPath(this MemberExpression memberExpression, bool includeParameterNameInOutput = false)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            var mi = new List<MemberInfo>();

            var invarMemberExpression = memberExpression;
            // Walks inward from the outermost access: for x => x.Address.City it first adds City,
            // then Address, and stops at the parameter x because that is not a MemberExpression.
            do
            {
                mi.Add(invarMemberExpression.Member);
                invarMemberExpression = invarMemberExpression.Expression as MemberExpression;
            } while (invarMemberExpression != null);

            // List<T>.Reverse() is void and reverses in place, so the explicit type argument
            // selects LINQ's Reverse, which returns the members root first, e.g. [Address, City].
            return mi.Reverse<MemberInfo>();
        }

        public static IEnumerable<MemberInfo> GetMembersFullPath<T>(this Expression<Func<T>> memberExpression, bool includeParameterNameInOutput = false)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            // Uses as, so a body that is not a member access is passed on as null to the
            // MemberExpression overload's argument check rather than throwing InvalidCastException
            // here.
            return (memberExpression.Body as MemberExpression).GetMembersFullPath(includeParameterNameInOutput);
        }

        public static IEnumerable<MemberInfo> GetMembersFullPath<TInstance, TMember>(this Expression<Func<TInstance, TMember>> memberExpression, bool includeParameterNameInOutput = false)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            return (memberExpression.Body as MemberExpression).GetMembersFullPath(includeParameterNameInOutput);
        }

        public static String GetMemberNamesFullPath(this MemberExpression memberExpression, bool includeParameterNameInOutput = false)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            // Recurses to build the prefix from the inner accesses, so x => x.Address.City yields
            // "Address.City", or "x.Address.City" when includeParameterNameInOutput is true.
            if (memberExpression.Expression is MemberExpression)
            {
                var path = (memberExpression.Expression as MemberExpression).GetMemberNamesFullPath(includeParameterNameInOutput);
                return !String.IsNullOrWhiteSpace(path) ? path + "." + memberExpression.Member.Name : memberExpression.Member.Name;
            }

            // Reached only for the innermost access; the parameter name is prepended only when it
            // was requested.
            if (memberExpression.Expression is ParameterExpression)
            {
                return includeParameterNameInOutput
                           ? (memberExpression.Expression as ParameterExpression).Name + "." + memberExpression.Member.Name
                           : memberExpression.Member.Name;
            }

            // Any other inner expression, such as a constant or null for a static member, adds
            // nothing before the member name.
            return memberExpression.Member.Name;
        }

        public static String GetMemberNamesFullPath<T>(this Expression<Func<T>> memberExpression, bool includeParameterNameInOutput = false)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            return (memberExpression.Body as MemberExpression).GetMemberNamesFullPath(includeParameterNameInOutput);
        }
        
        public static String GetMemberNamesFullPath<TInstance, TMember>(this Expression<Func<TInstance, TMember>> memberExpression, bool includeParameterNameInOutput = false)
        {
            Validation.ArgumentValidation.VerifyNotNull(memberExpression, "memberExpression");

            return (memberExpression.Body as MemberExpression).GetMemberNamesFullPath(includeParameterNameInOutput);
        }

        /// <exception cref="ArgumentNullException"><paramref name="propertyExpression"/> is <see langword="null"/></exception>
        public static Func<T> ToPropertyGetter<T>(this Expression<Func<T>> propertyExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(propertyExpression, "propertyExpression");

            // Compiles a new delegate on every call; the result is not cached here.
            return propertyExpression.Compile();
        }
        
        /// <exception cref="ArgumentNullException"><paramref name="propertyExpression"/> is <see langword="null"/></exception>
        public static Func<TInstance, TValue> ToPropertyGetter<TInstance, TValue>(this Expression<Func<TInstance, TValue>> propertyExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(propertyExpression, "propertyExpression");

            return propertyExpression.Compile();
        }

        /// <exception cref="ArgumentNullException"><paramref name="propertyExpression"/> is <see langword="null"/></exception>
        public static Action<T> ToPropertySetter<T>(this Expression<Func<T>> propertyExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(propertyExpression, "propertyExpression");

            // Builds value => body = value; Expression.Assign throws ArgumentException when the
            // body is not writable, for example a read-only property.
            var value = Expression.Parameter(typeof(T), "value");
            var assignment = Expression.Assign(propertyExpression.Body, value);
            var setter = Expression.Lambda<Action<T>>(assignment, value);

            return setter.Compile();
        }

        /// <exception cref="ArgumentNullException"><paramref name="propertyExpression"/> is <see langword="null"/></exception>
        public static Action<TInstance, TValue> ToPropertySetter<TInstance, TValue>(this Expression<Func<TInstance, TValue>> propertyExpression)
        {
            Validation.ArgumentValidation.VerifyNotNull(propertyExpression, "propertyExpression");

            var value = Expression.Parameter(typeof(TValue), "value");
            var assignment = Expression.Assign(propertyExpression.Body, value);
            // Reuses the lambda's own ParameterExpression because the body refers to that exact
            // object; appending value after it gives the (instance, value) order that
            // Action<TInstance, TValue> expects.
            var paramsPlusValue = propertyExpression.Parameters.Concat(value);
            var setter = Expression.Lambda<Action<TInstance, TValue>>(assignment, paramsPlusValue);

            return setter.Compile();
        }
    }
}
