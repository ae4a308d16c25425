using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Threading;
using MySql.Data.MySqlClient;

namespace GARSATEC
{
    /// <summary>
    /// Queues SQL commands per database and runs them on a background loop. Query results are kept
    /// until a caller collects them by ID.
    /// </summary>
    class RTSQL
    {
        /// <summary>
        /// Last query ID handed out. GID increments it before returning, so the first ID is 1 and
        /// "0" stays free to mark a command whose result is not wanted.
        /// </summary>
        public static ulong CID = 0;
        public List<byte[]> SBYTE = new List<byte[]>();
        public static List<DBS> ADBS = new List<DBS>();
        private static object LockCDBS = new object();
        /// <summary>
        /// With B set, stores B as the result for ID and returns true. It also returns true when
        /// 1000 results are already held and B is dropped. With B null, removes the first result
        /// stored under ID and returns it in RD. When none is found it returns false with RD null.
        /// One lock covers both paths.
        /// </summary>
        public bool CDBS(ulong ID, DataTable B, out DataTable RD)
        {
            bool PD = false;
            lock (LockCDBS)
            {
                if (B != null)
                {
                    if (ADBS.Count < 1000)
                    {
                        DBS DBS = new DBS();
                        DBS.DT = B;
                        DBS.ID = ID;
                        ADBS.Add(DBS);
                    }
                    RD = null;
                    PD = true;
                }
                else
                {
                    if (ADBS.Count > 0)
                    {
                        for (int I = 0; I < ADBS.Count; I++)
                        {
                            if (ADBS[I].ID == ID)
                            {
                                RD = ADBS[I].DT;
                                ADBS.RemoveAt(I);
                                PD = true;
                                return PD;
                            }
                        }
                    }
                    RD = null;
                }
                return PD;
            }
        }
        public ulong GID()
        {
            CID++;
            return CID;
        }

        /// <summary>
        /// Pending commands, one batch per database. Each row is [query ID or "0", database type,
        /// connection string, SQL text]. A batch is matched on fields 1 and 2 of its first row.
        /// </summary>
        public static List<List<string[]>> DB = new List<List<string[]>>();
        private static object Lockct = new object();
        /// <summary>
        /// With B set, appends the row to its database's batch and returns null. With B null,
        /// returns a copy of all batches and empties the queue, or null when nothing is pending.
        /// Exceptions are shown in a message box and give null.
        /// </summary>
        public List<List<string[]>> CTRDT(string[] B)
        {
            lock (Lockct)
            {
                try
                {
                    if (B != null)
                    {
                        for (int I = 0; I < DB.Count; I++)
                        {
                            if ((DB[I][0][1] == B[1]) && (DB[I][0][2] == B[2]))
                            {
                                // A full batch holds 100 rows. The break skips to the code below,
                                // so the row opens a new batch of its own. Because the search
                                // stops at the first match, each further row for that database
                                // also gets its own batch until the queue is drained.
                                if (DB[I].Count < 100)
                                {
                                    DB[I].Add(B);
                                }
                                else
                                {
                                    break;
                                }
                                return null;
                            }
                        }
                        List<string[]> GM = new List<string[]>();
                        GM.Add(B);
                        DB.Add(GM);
                    }
                    else
                    {
                        if (DB.Count > 0)
                        {
                            List<List<string[]>> BATCHES = new List<List<string[]>>();
                            for (int I = 0; I < DB.Count; I++)
                            {
                                BATCHES.Add(new List<string[]>());
                                for (int K = 0; K < DB[I].Count; K++)
                                {
                                    BATCHES[I].Add(DB[I][K]);
                                }
                            }
                            // From here on the drained rows exist only in the returned copy. A
                            // batch that fails in RTIM is not queued again.
                            DB = new List<List<string[]>>();
                            return BATCHES;
                        }
                    }
                }
                catch (Exception EX)
                {
                    MessageBox.Show(EX.ToString(), "CTRDT(string[] B)");
                }
                return null;
            }
        }

        /// <summary>
        /// Every 100 ms, drains the queue and runs each batch against its database in row order.
        /// Each query result is stored with CDBS under its ID. Returns once PClass.CTRL is
        /// disposed.
        /// </summary>
        public void RTIM()
        {
            while (true)
            {
                if (PClass.CTRL.IsDisposed)
                {
                    return;
                }
                Thread.Sleep(100);

                List<List<string[]>> BATCHES = CTRDT(null);
                if (BATCHES != null)
                {
                    if (BATCHES.Count > 0)
                    {
                        for (int I = 0; I < BATCHES.Count; I++)
                        {
                            String CIP = BATCHES[I][0][2];
                            if (BATCHES[I][0][1] == "MYSQL")
                            {
                                MYSQL CM = new MYSQL();
                                CM.RTIM(BATCHES[I], CIP);
                            }
                            else if (BATCHES[I][0][1] == "SQLSERVER")
                            {
                                SqlDataAdapter SDA = new SqlDataAdapter();
                                SqlConnection SLCN = new SqlConnection(CIP);
                                try
                                {
                                    SLCN.Open();
                                    for (int K = 0; K < BATCHES[I].Count; K++)
                                    {
                                        SqlCommand SLCD = new SqlCommand(BATCHES[I][K][3], SLCN);
                                        // ID "0" runs the text as a non-query. Any other value
                                        // must parse as ulong and becomes the key the result is
                                        // kept under.
                                        if (BATCHES[I][K][0] == "0")
                                        {
                                            SLCD.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            DataTable DT = new DataTable();
                                            SDA.SelectCommand = SLCD;
                                            SDA.Fill(DT);
                                            DataTable BDT;
                                            CDBS(Convert.ToUInt64(BATCHES[I][K][0]), DT, out BDT);
                                        }
                                    }
                                    SLCN.Close();
                                }
                                catch (Exception EX)
                                {
                                    SLCN.Close();
                                    MessageBox.Show(EX.ToString(), "IS SQLSERVER");
                                    // Only this batch ends; the batches after it in this drain
                                    // still run.
                                    continue;
                                }
                            }
                            else if (CONFIG.HasOleDb())
                            {
                                // The Jet 4.0 provider is not available to 64-bit processes, so
                                // ACE 12 is used in its place.
                                if (CONFIG.Is64bit())
                                {
                                    // Expects the provider name right after "Provider=Microsoft.".
                                    // A connection string under 30 characters throws here, outside
                                    // any try block, which ends this loop.
                                    if (CIP.Substring(19, 11) == "Jet.OLEDB.4")
                                    {
                                        CIP = CIP.Replace("Jet.OLEDB.4", "ACE.OLEDB.12");
                                    }
                                }
                                OleDbDataAdapter ODDA = new OleDbDataAdapter();
                                OleDbConnection APODLCN = new OleDbConnection(CIP);
                                try
                                {
                                    APODLCN.Open();
                                }
                                catch (Exception EX)
                                {
                                    APODLCN.Close();
                                    MessageBox.Show(EX.ToString(), "NOT SQLSERVER");
                                    continue;
                                }

                                try
                                {
                                    for (int K = 0; K < BATCHES[I].Count; K++)
                                    {
                                        OleDbCommand SLCD = new OleDbCommand(BATCHES[I][K][3], APODLCN);
                                        if (BATCHES[I][K][0] == "0")
                                        {
                                            SLCD.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            DataTable DT = new DataTable();
                                            ODDA.SelectCommand = SLCD;
                                            ODDA.Fill(DT);
                                            DataTable BDT;
                                            CDBS(Convert.ToUInt64(BATCHES[I][K][0]), DT, out BDT);
                                        }
                                    }
                                    APODLCN.Close();
                                }
                                catch (Exception EX)
                                {
                                    APODLCN.Close();
                                    MessageBox.Show(EX.ToString(), "NOT SQLSERVER");
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One stored query result and the ID its caller collects it by.
    /// </summary>
    public class DBS
    {
        private ulong id;
        private DataTable dt;
        public ulong ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public DataTable DT
        {
            get
            {
                return dt;
            }
            set
            {
                dt = value;
            }
        }
    }
}
