using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace SymeLor.Tests
{
    /// <summary>
    /// The tests run without WPF, but the item model creates an empty BitmapImage for the item
    /// buttons. When PresentationCore is asked for, a bare assembly with that one empty class is
    /// written and loaded in its place; nothing else of WPF is there.
    /// </summary>
    internal static class WithoutWpf
    {
        [ModuleInitializer]
        internal static void Init()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) =>
                name.Name == "PresentationCore" ? context.LoadFromAssemblyPath(writePresentationCore(name.Version)) : null;
        }

        private static string writePresentationCore(Version version)
        {
            var path = Path.Combine(Path.GetTempPath(), $"SymeLor.Tests.{Environment.ProcessId}.PresentationCore.dll");
            var assembly = new PersistedAssemblyBuilder(new AssemblyName("PresentationCore") { Version = version }, typeof(object).Assembly);
            var module = assembly.DefineDynamicModule("PresentationCore");
            var bitmapImage = module.DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public | TypeAttributes.Class);
            bitmapImage.DefineDefaultConstructor(MethodAttributes.Public);
            bitmapImage.CreateType();
            assembly.Save(path);
            return path;
        }
    }
}
