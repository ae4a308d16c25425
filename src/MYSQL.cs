using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace GARSATEC
{
    /// <summary>
    /// Runs one MYSQL batch of RTSQL, like its SQLSERVER branch: ID "0" is a non-query, any other
    /// ID keeps the query result through CDBS.
    /// </summary>
    class MYSQL
    {
        public void RTIM(List<string[]> BATCH, string CIP)
        {
            MySqlDataAdapter SDA = new MySqlDataAdapter();
            MySqlConnection SLCN = new MySqlConnection(CIP);
            try
            {
                SLCN.Open();
                for (int K = 0; K < BATCH.Count; K++)
                {
                    // Column 3 holds the SQL text and column 0 the ID.
                    MySqlCommand SLCD = new MySqlCommand(BATCH[K][3], SLCN);
                    if (BATCH[K][0] == "0")
                    {
                        SLCD.ExecuteNonQuery();
                    }
                    else
                    {
                        DataTable DT = new DataTable();
                        SDA.SelectCommand = SLCD;
                        SDA.Fill(DT);
                        DataTable BDT;
                        // The ID must parse as UInt64. If it does not, the exception ends the
                        // batch.
                        new RTSQL().CDBS(Convert.ToUInt64(BATCH[K][0]), DT, out BDT);
                    }
                }
                SLCN.Close();
            }
            catch (Exception EX)
            {
                // A failing statement stops the rest of the batch, and earlier statements stay
                // executed. The error is shown in a message box.
                SLCN.Close();
                MessageBox.Show(EX.ToString(), "IS MYSQL");
            }
        }
    }
}
