using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using Welnotec.Host.LocalServices;
using Xunit;

namespace Welnotec.Host.Tests
{
    /// <summary>The local storage's alias mappings, read from the store's mapping file at start.</summary>
    public class LocalStorageServiceTests
    {
        /// <summary>A mapping file cut short keeps the mappings read before the cut, and the start goes on.</summary>
        [Fact]
        public void TruncatedMappingFileKeepsTheMappingsReadBeforeTheCut()
        {
            LocalStorageService service = LocalStorageService.Instance;
            service.StartService(null);
            var storage = (IsolatedStorageFile)typeof(LocalStorageService).GetField("storage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            try
            {
                using (var writer = new BinaryWriter(storage.CreateFile("mapping.bin")))
                {
                    writer.Write(2u);
                    writer.Write("page-a");
                    writer.Write(1);
                }
                service.StartService(null);
                Assert.Equal("00000001", service.GetResourceMappedFile("page-a"));
            }
            finally
            {
                storage.DeleteFile("mapping.bin");
            }
        }
    }
}
