/*
 * Checks expression helpers that read member paths out of lambdas and turn them into setters and
 * getters. Also checks the assembly-title lookup and a resolver that serves an assembly from a
 * resource embedded in another assembly.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using MelmeRix.Expressions;
using MelmeRix.Reflection;
using Microsoft.CSharp;
using Xunit;

namespace MelmeRix.Tests
{
	public class ReflectionTests
	{
		private sealed class Address { public string City { get; set; } }
		private sealed class Customer { public Address Address { get; set; } = new Address(); }

		[Fact]
		public void MemberNamesComeFromExpressionsAndTitleFromTheAssembly()
		{
			Expression<Func<Customer, string>> city = c => c.Address.City;
			Assert.Equal("City", city.GetMemberName());
			Assert.Equal("Address.City", city.GetMemberNamesFullPath());
			// Passing true keeps the lambda parameter name at the front of the path.
			Assert.Equal("c.Address.City", city.GetMemberNamesFullPath(true));
			Assert.Equal(new[] { "Address", "City" }, city.GetMembersFullPath().Select(x => x.Name));
			Assert.Equal("WriteLine", ((Expression<Action>)(() => Console.WriteLine())).GetMethodName());

			var customer = new Customer();
			Expression<Func<string>> captured = () => customer.Address.City;
			// For a captured local, the path starts with the local's name.
			Assert.Equal("customer.Address.City", captured.GetMemberNamesFullPath());
			// The setter built from the getter path writes through Address to City on the given
			// customer.
			city.ToPropertySetter()(customer, "Kuwait");
			Assert.Equal("Kuwait", typeof(Address).GetProperty("City").CreateGetterDelegate<Address, string>()(customer.Address));

			Assert.Equal("MelmeRix", typeof(Basis).Assembly.GetTitleOrDefault("App"));
			var bare = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Bare"), AssemblyBuilderAccess.Run);
			// An assembly built without attributes has no title, so the default comes back.
			Assert.Equal("App", bare.GetTitleOrDefault("App"));
		}

		[Fact]
		public void EmbeddedReferenceManagerServesAnAssemblyFromAResource()
		{
			// A unique folder and assembly name keep this test clear of any assembly with the same
			// identity already loaded or on disk.
			var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			var name = "Embedded" + Guid.NewGuid().ToString("N");
			var provider = new CSharpCodeProvider();
			var lib = new CompilerParameters { OutputAssembly = Path.Combine(dir, name + ".dll") };
			Assert.Empty(provider.CompileAssemblyFromSource(lib, "public static class Greeter { public static string Hello() { return \"hi\"; } }").Errors);
			var host = new CompilerParameters { OutputAssembly = Path.Combine(dir, "Host.dll") };
			host.EmbeddedResources.Add(lib.OutputAssembly);
			Assert.Empty(provider.CompileAssemblyFromSource(host, "public class Host { }").Errors);
			var fullName = AssemblyName.GetAssemblyName(lib.OutputAssembly).FullName;
			// After this delete, the resource inside Host.dll is the only copy of the library,
			// which the failing Load below confirms.
			File.Delete(lib.OutputAssembly);

			Assert.Throws<FileNotFoundException>(() => Assembly.Load(fullName));
#pragma warning disable 618
			using (new EmbeddedReferenceManager(Assembly.LoadFrom(host.OutputAssembly)))
#pragma warning restore 618
			{
				// While the manager exists, loading by full name succeeds from the embedded
				// resource.
				var loaded = Assembly.Load(fullName);
				Assert.Equal("hi", loaded.GetType("Greeter").GetMethod("Hello").Invoke(null, null));
			}
			Directory.Delete(dir, true);
		}
	}
}
