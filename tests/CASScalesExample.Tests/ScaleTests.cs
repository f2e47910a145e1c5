using System;
using System.Runtime.InteropServices;
using CASScalesExample.Lib;
using Xunit;

namespace CASScalesExample.Tests
{
    /// <summary>Lib.Scale's own calls, connected as the form connects, to the stand-in scale.</summary>
    public sealed class ScaleTests : IDisposable
    {
        private readonly StandInScale standIn = new StandInScale();
        private readonly Scale scale = new Scale("127.0.0.1", 20304, Scale.ScaleModels.LP16English);

        public ScaleTests()
        {
            Assert.True(scale.Connection() > 0);
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        /// <summary>Reads with a Recv...Data call into a pinned 1024-byte buffer, as the form does.</summary>
        private static string Read(Func<IntPtr, int> recvData)
        {
            byte[] data = new byte[1024];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // Pinning keeps the buffer's address fixed while the native read writes into it. A
                // length of zero or less becomes null, and the handle is freed even if the read
                // throws.
                int length = recvData(handle.AddrOfPinnedObject());
                return length > 0 ? System.Text.Encoding.ASCII.GetString(data, 0, length) : null;
            }
            finally
            {
                handle.Free();
            }
        }

        [Fact]
        public void SendPlu_RecvPlu_DeletePluAll()
        {
            string apple = "0001000001 apple", pear = "0001000002 pear";
            scale.AddPlu(pear);
            scale.AddPlu(apple);
            Assert.True(scale.SendPlu() > 0);

            Assert.True(scale.RecvPLU() > 0);
            // Apple comes back before pear even though pear was added first. The third read
            // returns nothing.
            Assert.Equal(apple, Read(scale.RecvPluData));
            Assert.Equal(pear, Read(scale.RecvPluData));
            Assert.Null(Read(scale.RecvPluData));

            Assert.True(scale.DeletePluAll() > 0);
            Assert.True(scale.RecvPLU() > 0);
            Assert.Null(Read(scale.RecvPluData));
        }

        [Fact]
        public void RecvVersion_GivesTheScalesVersion()
        {
            Assert.True(scale.RecvVersion() > 0);
            Assert.Equal("CAS scale stand-in 1.0", Read(scale.RecvVersionData));
        }
    }
}
