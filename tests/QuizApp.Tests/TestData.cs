using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuizApp.Tests
{
    static class TestData
    {
        /// <summary>The app's data folder (FileSystem.AppDataDirectory) lies in a temporary folder for the whole test run.</summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder() =>
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("QuizApp.Tests.").FullName);
    }
}
