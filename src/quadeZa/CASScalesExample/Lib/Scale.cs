/*
 * Holds the address, port and model of one scale and forwards each call to the matching CAS native
 * binding, returning its raw result unchanged. Only Connection reads the instance's fields; every
 * other method calls the static binding with no per-instance data.
 */
namespace CASScalesExample.Lib
{
    public class Scale
    {
        private string _IP;

        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }

        /// <summary>
        /// Used when the parameterless constructor runs; the three-argument constructor overwrites
        /// it.
        /// </summary>
        private int _Port = 20304;

        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        /// <summary>
        /// The integer value of the chosen member is what CAS.Connection receives as its model
        /// argument.
        /// </summary>
        public enum ScaleModels : int
        {
            CL5000 = 5000,
            CL5000JR = 5010, // Not used in this example.
            LP16English = 16,
            LP16Russia = 161, // Not used in this example.
        }

        private ScaleModels _Model;

        public ScaleModels Model
        {
            get { return _Model; }
            set { _Model = value; }
        }

        /// <summary>
        /// Leaves IP null and Model at 0, which matches no named member, so both must be set before
        /// Connection is called.
        /// </summary>
        public Scale()
        {
        }

        public Scale(string ip, int port, ScaleModels model)
        {
            _IP = ip;
            _Port = port;
            _Model = model;
        }

        /// <summary>
        /// The scale ID is fixed at 1; frmMain treats a result above 0 as connected.
        /// </summary>
        public int Connection()
        {
            int result = CAS.Connection(
                _IP, 
                _Port, 
                1, 
                (int) _Model);
            
            return result;
        }

        public int DisconnectAll()
        {
            int result = CAS.DisconnectAll();
            
            return result;
        }

        public int RecvPLU()
        {
            int result = CAS.RecvPLU();
            
            return result;
        }
        
        public int RecvPLUEx()
        {
            int result = CAS.RecvPLUEx();
            
            return result;
        }
        
        public int GetState()
        {
            int result = CAS.GetState();
            
            return result;
        }
        
        /// <summary>
        /// The pointer must stay valid and pinned for the call; frmMain passes a pinned 1024-byte
        /// array.
        /// </summary>
        public int RecvPluData(System.IntPtr pluData)
        {
            int result = CAS.RecvPLUData(pluData);
            
            return result;
        }
        
        public int RecvMSGData(System.IntPtr messageData)
        {
            int result = CAS.RecvMSGData(messageData);
            
            return result;
        }

        public long AddPlu(string pluData)
        {
            long result = CAS.AddPLU(pluData);

            return result;
        }

        public int SendPluEx()
        {
            int result = CAS.SendPLUEx();

            return result;
        }

        public int SendPlu()
        {
            int result = CAS.SendPLU();

            return result;
        }

        /// <summary>
        /// Passes department number 1 and PLU number 1 whatever the caller needs.
        /// </summary>
        public int DeletePluAll()
        {
            int result = CAS.DeletePLUAll(1, 1);
            
            return result;
        }

        public int DeletePlu(
            int deptNo,
            int pluNo)
        {
            int result = CAS.DeletePLU(deptNo, pluNo);

            return result;
        }

        public int RecvVersion()
        {
            int result = CAS.RecvVersion();

            return result;
        }

        public int RecvVersionData(System.IntPtr versionData)
        {
            int result = CAS.RecvVersionData(versionData);

            return result;
        }
    }
}
