using System;
using System.IO;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace LoadBankUI.Tests
{
    /// <summary>test.runsettings gives the test host a HOME of its own; a folder beside the tests that starts empty on each run.</summary>
    internal static class TestHome
    {
        public static string Folder => Path.GetFullPath(Environment.GetEnvironmentVariable("HOME"));

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            if (Path.GetFileName(Folder) == "TestHome" && Directory.Exists(Folder)) { Directory.Delete(Folder, true); }
            Directory.CreateDirectory(Folder);
        }
    }
}
