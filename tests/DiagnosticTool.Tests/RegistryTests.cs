/*
 * Exercises the EX_Registry wrapper against the live registry. Each test writes values, checks
 * what the getters and key listings return, and deletes its keys in a finally block, so a failed
 * assertion leaves nothing behind for the next test.
 */
using Microsoft.Win32;
using System;
using Xunit;

// DataCenter is static and the tests share the registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiagnosticTool.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void Getters_CutAtNul_AndFallBackOnOtherKindOrMissingKey()
        {
            try
            {
                // The embedded NUL checks that the string getter keeps only the text before it, so
                // "abc\0junk" reads back as "abc".
                EX_Registry.SetKeyValue("TestGet", "Str", "abc\0junk", RegistryValueKind.String);
                EX_Registry.SetKeyValue("TestGet", "Num", 7, RegistryValueKind.DWord);

                Assert.Equal("abc", EX_Registry.GetKeyValue("TestGet", "Str"));
                Assert.Equal(7, EX_Registry.GetKeyIntValue("TestGet", "Num"));
                // Reading a value with the wrong getter is expected to give the same fallbacks as
                // a missing key: an empty string for text, -1 for integers and an empty array for
                // binary.
                Assert.Equal("", EX_Registry.GetKeyValue("TestGet", "Num"));
                Assert.Equal(-1, EX_Registry.GetKeyIntValue("TestGet", "Str"));
                Assert.Empty(EX_Registry.GetKeyBinaryValue("TestGet", "Str"));

                Assert.Equal("", EX_Registry.GetKeyValue("TestMissing", "Str"));
                Assert.Equal(-1, EX_Registry.GetKeyIntValue("TestMissing", "Num"));
                Assert.Empty(EX_Registry.GetKeyBinaryValue("TestMissing", "Bin"));
            }
            finally
            {
                // An empty first argument names the base key that SetKeyValue paths are relative
                // to, so this removes TestGet and its values.
                EX_Registry.DeleteSubKeyTree("", "TestGet");
            }
        }

        [Fact]
        public void SetExternKeyValue_CreatesMissingPath()
        {
            try
            {
                Assert.True(EX_Registry.SetExternKeyValue(@"SOFTWARE\DiagnosticToolTest\A\B", "Name", "value", RegistryValueKind.String));
                Assert.Equal("value", EX_Registry.GetExternKeyValue(@"SOFTWARE\DiagnosticToolTest\A\B", "Name"));
            }
            finally
            {
                // Passing false means no exception is thrown if the tree was never created.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\DiagnosticToolTest", false);
            }
        }

        [Fact]
        public void SubKeys_UnderRoot_AreListedAndDeleted()
        {
            try
            {
                EX_Registry.SetKeyValue(@"TestTree\Child", "Version", "1.0", RegistryValueKind.String);

                // Mono's registry keeps key names in lower case.
                Assert.Contains("TestTree", EX_Registry.GetSubKeyNames(""), StringComparer.OrdinalIgnoreCase);
                Assert.Equal("child", EX_Registry.GetSubKeyNames("TestTree")[0].ToLowerInvariant());
                Assert.Equal("1.0", EX_Registry.GetSubKeyValues(@"TestTree\Child")["Version"]);

                // DeleteSubKeyTree is expected to return true only when the child exists, so the
                // repeat call below returns false.
                Assert.True(EX_Registry.DeleteSubKeyTree("TestTree", "Child"));
                Assert.Empty(EX_Registry.GetSubKeyNames("TestTree"));
                Assert.False(EX_Registry.DeleteSubKeyTree("TestTree", "Child"));
            }
            finally
            {
                EX_Registry.DeleteSubKeyTree("", "TestTree");
            }
        }
    }
}
