/*
 * Recovers the property paths a property getter reads by walking its IL, so a getter returning
 * Order.Customer.Name yields "Order.Customer.Name". ExtractAllPropertyPathsFromMethod runs a state
 * machine over the instructions read by MethodBodyReader: an argument load starts a trail, getter
 * calls start or extend it, local stores and loads carry it across variables, and a trail is
 * emitted when the next begins or the body ends. Calls into Enumerable or Conditional recurse into
 * the lambda passed to them. ExtractPropertyPathsFromGetter sorts and deduplicates the output,
 * keeping only the most specific paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Reflection.IL
{
    public static class ILParser
    {
        [Pure]
        [NotNull]
        public static IEnumerable<string> ExtractPropertyPathsFromGetter([CanBeNull] PropertyInfo property)
        {
            // Sorting puts a path directly before the paths that extend it, e.g. "Items" before
            // "Items.Count"; Distinct drops repeats from getters that read the same path twice.
            var pathsOrdered = ExtractAllPropertyPathsFromGetter(property).OrderBy(x => x).ToList().Distinct();
            var paths = new List<string>(pathsOrdered);


            // Removes each path that the next one extends with "." or "[", so ["A", "A.B", "C"]
            // becomes ["A.B", "C"]. Only neighbours are compared. The i-- rechecks the same
            // position, which now holds the shifted-in successor.
            for (var i = 0; i < paths.Count - 1; i++)
            {
                if (paths[i + 1].StartsWith(paths[i] + ".") || paths[i + 1].StartsWith(paths[i] + "["))
                {
                    paths.RemoveAt(i);
                    i--;
                }
            }

            return paths;
        }

        [Pure]
        [NotNull]
        private static IEnumerable<string> ExtractAllPropertyPathsFromGetter([CanBeNull] PropertyInfo property)
        {
            // A null property, or one without a public getter, reads no paths, so the result is
            // empty rather than an error.
            if (property == null)
            {
                return Enumerable.Empty<string>();
            }

            var method = property.GetGetMethod();

            if (method == null)
            {
                return Enumerable.Empty<string>();
            }

            return ExtractAllPropertyPathsFromMethod(method);
        }

        [Pure]
        [NotNull]
        private static IEnumerable<string> ExtractAllPropertyPathsFromMethod([CanBeNull] MethodInfo method, bool isParsingLinqBody = false)
        {
            if (method == null)
            {
                yield break;
            }

            var mbr = new MethodBodyReader(method);


            // One slot per declared local; each holds the trail that was current when the local
            // was stored, so a later load can resume it.
            var localsPaths = new string[mbr.Body.LocalVariables.Count];

            // Short-form stores and loads share this stack instead of indexing by slot, so Ldloc_S
            // resumes the most recent unconsumed Stloc_S trail.
            var localStackPaths = new Stack<string>();

            // prevPath is the trail being built; lastPrevPath is the most recently emitted one,
            // used as the LINQ prefix when no trail is pending.
            string prevPath = null;
            string lastPrevPath = null;

            // isInTrailReset is true between an argument load and the next call, marking that call
            // as the root of a fresh trail.
            var isInTrailReset = false;
            var inStaticTrail = false;

            // ReSharper disable once ForCanBeConvertedToForeach
            for (var index = 0; index < mbr.Instructions.Count; index++)
            {
                var inst = mbr.Instructions[index];

                if (inst.Code == OpCodes.Nop)
                {
                }
                else if (inst.Code == OpCodes.Ldarg_0)
                {
                    // In an instance method argument 0 is this, so loading it begins a new member
                    // chain; the pending trail is complete and is emitted first.
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    isInTrailReset = true;
                }
                else if (inst.Code == OpCodes.Ldarg_1 && isParsingLinqBody)
                {
                    // Inside a LINQ lambda body, loading argument 1 also starts a trail.
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    isInTrailReset = true;
                }
                else if (inst.Code == OpCodes.Call)
                {
                    var mi = inst.Operand as MethodInfo;
                    if (mi != null)
                    {
                        // Normal calls build the path; calls into Enumerable or Conditional take
                        // the LINQ branch, which recurses into their lambda.
                        var hint = GetMethodProcessingHint(mi);
                        if (hint == MethodProcessingHint.Normal)
                        {
                            // A call directly after an argument load names the root property and
                            // replaces any trail.
                            if (isInTrailReset)
                            {
                                var pi = FindPropertyFromGetter(mi);
                                if (pi != null)
                                {
                                    prevPath = pi.Name;
                                }
                            }
                            else if (!inStaticTrail)
                            {
                                // Otherwise the call extends the pending trail when it is the
                                // getter of an instance property on its declaring type; other
                                // calls leave the trail as it is.
                                if (prevPath != null)
                                {
                                    var pi = mi.DeclaringType.GetProperties(
                                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                                        .FirstOrDefault(p => AreMethodsEqualForDeclaringType(p.GetGetMethod(), mi));
                                    if (pi != null)
                                    {
                                        prevPath = prevPath + "." + pi.Name;
                                    }
                                }
                            }
                            else
                            {
                                if (mi.IsStatic)
                                {
                                    inStaticTrail = true;
                                }
                            }
                        }
                        else if (hint == MethodProcessingHint.Linq)
                        {
                            ILInstruction ldftnInstruction = null;
                            // The lambda handed to the LINQ call is taken from the nearest earlier
                            // Ldftn, whose operand is the method the delegate wraps.
                            for (var searchInstIndex = index - 1; searchInstIndex >= 0; searchInstIndex--)
                            {
                                var searchInst = mbr.Instructions[searchInstIndex];
                                if (searchInst.Code == OpCodes.Ldftn)
                                {
                                    ldftnInstruction = searchInst;
                                    break;
                                }
                            }

                            var funcMethodInfo = ldftnInstruction?.Operand as MethodInfo;

                            if (funcMethodInfo != null)
                            {
                                // Paths read in the lambda get the collection's trail and "[*]."
                                // as prefix, so Items.Sum(x => x.Price) yields "Items[*].Price".
                                // The trail is not cleared, so "Items" is emitted as well and
                                // later pruned by ExtractPropertyPathsFromGetter.
                                foreach (var linqPath in ExtractAllPropertyPathsFromMethod(funcMethodInfo, true))
                                {
                                    yield return (prevPath ?? lastPrevPath) + "[*]." + linqPath;
                                }
                            }
                        }
                    }

                    // After any call the next one is no longer a root, so chained getters append
                    // instead of restarting.
                    isInTrailReset = false;
                }
                else if (inst.Code == OpCodes.Callvirt)
                {
                    // Callvirt follows the same root-or-extend rules as Call but never triggers
                    // the LINQ recursion.
                    var mi = inst.Operand as MethodInfo;
                    if (mi != null)
                    {
                        if (isInTrailReset)
                        {
                            var pi = FindPropertyFromGetter(mi);
                            if (pi != null)
                            {
                                prevPath = pi.Name;
                            }
                        }
                        else if (!inStaticTrail)
                        {
                            if (prevPath != null)
                            {
                                var pi =
                                mi.DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                                    .FirstOrDefault(p => AreMethodsEqualForDeclaringType(p.GetGetMethod(), mi));
                                if (pi != null)
                                {
                                    prevPath = prevPath + "." + pi.Name;
                                }
                            }
                        }
                    }

                    isInTrailReset = false;
                }
                else if (inst.Code == OpCodes.Stloc)
                {
                    localsPaths[inst.Code.Value] = prevPath;
                }
                else if (inst.Code == OpCodes.Stloc_0)
                {
                    // Storing records the current trail for this slot without ending it.
                    localsPaths[0] = prevPath;
                }
                else if (inst.Code == OpCodes.Stloc_1)
                {
                    localsPaths[1] = prevPath;
                }
                else if (inst.Code == OpCodes.Stloc_2)
                {
                    localsPaths[2] = prevPath;
                }
                else if (inst.Code == OpCodes.Stloc_3)
                {
                    localsPaths[3] = prevPath;
                }
                else if (inst.Code == OpCodes.Stloc_S)
                {
                    localStackPaths.Push(prevPath);
                }
                else if (inst.Code == OpCodes.Ldloc && localsPaths.Length > inst.Code.Value)
                {
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    var newLocalPath = localsPaths[inst.Code.Value];
                    if (newLocalPath != null)
                    {
                        prevPath = newLocalPath;
                    }

                    isInTrailReset = false;
                    inStaticTrail = false;
                }
                else if (inst.Code == OpCodes.Ldloc_0 && localsPaths.Length > 0)
                {
                    // Loading a local emits the pending trail and resumes the one stored for that
                    // slot, so `var a = A; return a.B;` yields "A" and then "A.B". The length
                    // guard skips slots the method does not declare, and clearing the flags makes
                    // the next getter extend the loaded trail.
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    var newLocalPath = localsPaths[0];
                    if (newLocalPath != null)
                    {
                        prevPath = newLocalPath;
                    }

                    isInTrailReset = false;
                    inStaticTrail = false;
                }
                else if (inst.Code == OpCodes.Ldloc_1 && localsPaths.Length > 1)
                {
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    var newLocalPath = localsPaths[1];
                    if (newLocalPath != null)
                    {
                        prevPath = newLocalPath;
                    }

                    isInTrailReset = false;
                    inStaticTrail = false;
                }
                else if (inst.Code == OpCodes.Ldloc_2 && localsPaths.Length > 2)
                {
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    var newLocalPath = localsPaths[2];
                    if (newLocalPath != null)
                    {
                        prevPath = newLocalPath;
                    }

                    isInTrailReset = false;
                    inStaticTrail = false;
                }
                else if (inst.Code == OpCodes.Ldloc_3 && localsPaths.Length > 3)
                {
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    var newLocalPath = localsPaths[3];
                    if (newLocalPath != null)
                    {
                        prevPath = newLocalPath;
                    }

                    isInTrailReset = false;
                    inStaticTrail = false;
                }
                else if (inst.Code == OpCodes.Ldloc_S)
                {
                    if (prevPath != null)
                    {
                        yield return prevPath;
                        lastPrevPath = prevPath;

                        prevPath = null;
                    }

                    // An empty stack leaves no trail pending, so later getters are ignored until
                    // the next argument load.
                    if (localStackPaths.Count > 0)
                    {
                        prevPath = localStackPaths.Pop();
                    }

                    isInTrailReset = false;
                    inStaticTrail = false;
                }
                else if (inst.Code == OpCodes.Dup)
                {
                
                }
                else if (inst.Code == OpCodes.Pop)
                {
                    // A popped argument must not make the next, unrelated call count as a trail
                    // root.
                    if (isInTrailReset)
                    {
                        isInTrailReset = false;
                    }
                }
            }

            // Emits the trail still pending when the body ends.
            if (prevPath != null)
            {
                yield return prevPath;
                lastPrevPath = prevPath;
            }
        }

        [Pure]
        [CanBeNull]
        private static PropertyInfo FindPropertyFromGetter([NotNull] MethodInfo getter)
        {
            // "get_Name" or "getName" map to "Name", which is looked up on the reflected type
            // among non-public and static properties too, and accepted only if its getter is this
            // very method.
            string potentialName = null;

            if (getter.Name.StartsWith("get_"))
            {
                potentialName = getter.Name.Substring(4);
            }
            else if (getter.Name.StartsWith("get"))
            {
                potentialName = getter.Name.Substring(3);
            }


            if (potentialName != null)
            {
                var pi = getter.ReflectedType.GetProperty(potentialName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (pi != null)
                {
                    if (AreMethodsEqualForDeclaringType(pi.GetGetMethod(true), getter))
                    {
                        return pi;
                    }
                }
            }

            // When the name does not map, or maps to a property with another getter, every
            // property is scanned for a matching getter; null means the method is no property
            // getter.
            return
                getter.ReflectedType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                    .FirstOrDefault(x => AreMethodsEqualForDeclaringType(getter, x.GetGetMethod(true)));
        }



        [Pure]
        private static MethodProcessingHint GetMethodProcessingHint([NotNull] MethodInfo mi)
        {
            // Calls declared on these two types take the LINQ path; every other call is normal.
            if (mi.DeclaringType == typeof(Enumerable) || mi.DeclaringType == typeof(Conditional))
            {
                return MethodProcessingHint.Linq;
            }

            return MethodProcessingHint.Normal;
        }

        [Pure]
        private static bool AreMethodsEqualForDeclaringType([CanBeNull] MethodInfo first, [CanBeNull] MethodInfo second)
        {
            // A null on either side, such as a property without a getter, counts as no match.
            if (first == null || second == null)
            {
                return false;
            }

            // MethodInfo objects for one method compare unequal when obtained through different
            // reflected types, so one seen through a derived type is re-fetched from its declaring
            // type by name and parameter types before the comparison.
            first = first.ReflectedType == first.DeclaringType ? first : first.DeclaringType.GetMethod(first.Name, first.GetParameters().Select(p => p.ParameterType).ToArray());
            second = second.ReflectedType == second.DeclaringType ? second : second.DeclaringType.GetMethod(second.Name, second.GetParameters().Select(p => p.ParameterType).ToArray());

            return first == second;
        }


        private enum MethodProcessingHint
        {
            Normal,
            Linq,
            Exclude
        }
    }
}
