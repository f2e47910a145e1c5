/*
 * Declares the native entry points of FileTransVB.dll and CASPRTC.dll as static extern methods on
 * an abstract class, so they are called as CAS.Name and the class itself cannot be instantiated.
 * Scale forwards most of them unchanged. In frmMain a connection is opened with Connection and
 * then used in one of two ways. Either AddPLU is called once per record and then SendPLUEx once,
 * or RecvPLUEx is called, GetState is polled and RecvPLUData is called repeatedly into a pinned
 * buffer. DisconnectAll comes before each new Connection. Strings are marshalled with the default
 * ANSI character set, since no CharSet is given.
 */
using System.Runtime.InteropServices;

namespace CASScalesExample.Lib
{
    public abstract class CAS
    {
        /// <summary>
        /// Passed by value to FuncTestBig; C# structs default to sequential layout, so the field
        /// order here is the order the native side receives.
        /// </summary>
        public struct TD_STRUCT
        {
            public string stIP;
            public int lPort;
            public int lScaleID;
        }
        
        /// <summary>
        /// frmMain treats a result above 0 as connected and goes no further otherwise; model
        /// receives the integer value of a Scale.ScaleModels member.
        /// </summary>
        [DllImport("FileTransVB.dll", EntryPoint = "Connection")]
        public static extern int Connection(
                    string ip, 
                    int port, 
                    int scaleID, 
                    int model);

        /// <summary>
        /// Takes one PLU record as text; frmMain calls it once per record before a single
        /// SendPLUEx.
        /// </summary>
        [DllImport("FileTransVB.dll", EntryPoint = "AddPLU")]
        public static extern long AddPLU(
                    string pData);

        [DllImport("FileTransVB.dll", EntryPoint = "AddMSG")]
        public static extern long AddMSG(
                    string messageData);

        [DllImport("FileTransVB.dll", EntryPoint = "AddNutrifact")]
        public static extern long AddNutrifact(
                    string nutrifactData);

        [DllImport("FileTransVB.dll", EntryPoint = "SendPLUEx")]
        public static extern int SendPLUEx();

        [DllImport("FileTransVB.dll", EntryPoint = "SendPLU")]
        public static extern int SendPLU();

        [DllImport("FileTransVB.dll", EntryPoint = "RecvPLUEx")]
        public static extern int RecvPLUEx();

        [DllImport("FileTransVB.dll", EntryPoint = "RecvPLU")]
        public static extern int RecvPLU();

        [DllImport("FileTransVB.dll", EntryPoint = "RecvVersion")]
        public static extern int RecvVersion();

        [DllImport("FileTransVB.dll", EntryPoint = "SendMSG")]
        public static extern long SendMSG();

        [DllImport("FileTransVB.dll", EntryPoint = "RecvMSG")]
        public static extern int RecvMSG();

        [DllImport("FileTransVB.dll", EntryPoint = "SendNutrifact")]
        public static extern long SendNutrifact();

        [DllImport("FileTransVB.dll", EntryPoint = "RecvNutrifact")]
        public static extern int RecvNutrifact();

        /// <summary>
        /// Writes into memory the caller provides, so the pointer must stay pinned for the whole
        /// call; frmMain passes a 1024-byte array and reads it up to the first zero byte.
        /// </summary>
        [DllImport("FileTransVB.dll", EntryPoint = "RecvPLUData")]
        public static extern int RecvPLUData(
              System.IntPtr tPluData);

        [DllImport("FileTransVB.dll", EntryPoint = "RecvVersionData")]
        public static extern int RecvVersionData(
              System.IntPtr versionData);

        [DllImport("FileTransVB.dll", EntryPoint = "RecvMSGData")]
        public static extern int RecvMSGData(
              System.IntPtr tMessageData);

        [DllImport("FileTransVB.dll", EntryPoint = "RecvNutrifactData")]
        public static extern int RecvNutrifactData(
              int nutrifactData);

        [DllImport("FileTransVB.dll", EntryPoint = "DeletePLU")]
        public static extern int DeletePLU(
              int departmentNo, 
              int pluNo);

        [DllImport("FileTransVB.dll", EntryPoint = "DeletePLUAll")]
        public static extern int DeletePLUAll(
              long departmentNo, 
              long pluNo);

        [DllImport("FileTransVB.dll", EntryPoint = "DeleteMSG")]
        public static extern long DeleteMSG(
              long messageNo);

        [DllImport("FileTransVB.dll", EntryPoint = "DeleteNutrifact")]
        public static extern long DeleteNutrifact(
              long messageNo);

        [DllImport("FileTransVB.dll", EntryPoint = "GetScaleInfo")]
        public static extern int GetScaleInfo();

        [DllImport("FileTransVB.dll", EntryPoint = "GetScaleInfoData")]
        public static extern int GetScaleInfoData(
              string ip,
              string info);

        /// <summary>
        /// frmMain polls this from its timer and starts reading records only when it returns 99.
        /// </summary>
        [DllImport("FileTransVB.dll", EntryPoint = "GetState")]
        public static extern int GetState();

        [DllImport("FileTransVB.dll", EntryPoint = "GetLibVersion")]
        public static extern int GetLibVersion();

        /// <summary>
        /// Called before every Connection in frmMain and again after a receive has been drained.
        /// </summary>
        [DllImport("FileTransVB.dll", EntryPoint = "DisconnectAll")]
        public static extern int DisconnectAll();

        [DllImport("FileTransVB.dll", EntryPoint = "ReadPLU")]
        public static extern long ReadPLU(
              long departmentNo, 
              long pluNo);

        [DllImport("FileTransVB.dll", EntryPoint = "ReadMSG")]
        public static extern long ReadMSG(
              long messageNo);

        [DllImport("FileTransVB.dll", EntryPoint = "ReadNutrifact")]
        public static extern long ReadNutrifact(
              long messageNo);

        [DllImport("CASPRTC.dll", EntryPoint = "FuncTestBig")]
        public static extern long FuncTestBig(
              TD_STRUCT tdValue, 
              string stValue);

        [DllImport("CASPRTC.dll", EntryPoint = "CallBackFunc")]
        public static extern long CallBackFunc(
              long value1);

        /// <summary>
        /// Returns 1 for any input; the message it composes joins value1, scale ID and port, so
        /// value1 7 with ID 1 and port 20304 gives "7, 1, 20304".
        /// </summary>
        public static int CallBackProc(
            long value1, 
            TD_STRUCT tdStruct)
        {
            string message = value1
                + ", "
                + tdStruct.lScaleID
                + ", "
                + tdStruct.lPort;

            return 1;
        }
    }
}
