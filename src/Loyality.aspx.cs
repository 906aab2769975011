/*
 * Serves a loyalty-points setup page through static web methods that client script calls directly,
 * each opening its own SQL Server connection to run one stored procedure. Read methods fill a
 * DataTable and turn each row into a dictionary from column name to value, so every row reaches
 * the caller keyed by column name. Save methods take XML whose double quotes arrive as '$',
 * restore them, pass the XML to a procedure and return the short text it writes to an output
 * parameter. The methods share only the static connection string. Because they are static, they
 * run without the page lifecycle and cannot reach the page's controls.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;

namespace Loyality
{
    public partial class Loyality : System.Web.UI.Page
    {

        /// <summary>
        /// Read once, when the class is first used; if the EvveliaDB entry is missing, the type
        /// initializer throws and every method here fails.
        /// </summary>
        public static string sCon = ConfigurationManager.ConnectionStrings["EvveliaDB"].ConnectionString;
        private static List<object> MyObjects = new List<object>();

        /// <summary>
        /// Nothing runs on load; the page gets its data through the static methods below.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
          
        }

        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string Gettempcode(string Tablename)
        {
            string MsgText = string.Empty;
            SqlConnection con = null;
            try
            {
                con = new SqlConnection(sCon);
                con.Open();
                SqlCommand cmd = new SqlCommand("pr_get_pageLoad_tabkey", con);
                cmd.Parameters.AddWithValue("@IP_TABLE_NAME", Tablename);
                // Declared as NVarChar of size 10, so the returned code holds at most 10
                // characters.
                cmd.Parameters.Add("@OP_TABKEY_CD", SqlDbType.NVarChar, 10);
                cmd.Parameters["@OP_TABKEY_CD"].Direction = ParameterDirection.Output;
                cmd.CommandType = CommandType.StoredProcedure;
                // Output parameters are filled only once execution completes, so the value is read
                // after this call and not before.
                cmd.ExecuteNonQuery();
                // The procedure must assign the output, because an unassigned output comes back as
                // DBNull and the cast to string throws.
                MsgText = (string)cmd.Parameters["@OP_TABKEY_CD"].Value;
                con.Close();
                return MsgText;
            }
            catch (Exception ex)
            {
                con.Close();
                // A bare throw passes the original exception and its stack trace on to the caller
                // once the connection is closed.
                throw;
            }
        }

       
        /// <summary>
        /// Lists service groups through PR_GET_SERVICE_GROUP_NEW; flag and groupId reach the
        /// procedure unchanged as strings.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> GetserviceGroups(string flag, string groupId)
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_SERVICE_GROUP_NEW", con);
            cmd.Parameters.AddWithValue("@IP_FLAG", flag);
            cmd.Parameters.AddWithValue("@IP_SERVICE_GROUP_ID", groupId);
            // Every call sends the same session id value, whoever the caller is.
            cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);

            // Fill leaves an already open connection open, which is why the finally block below
            // must close it.
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            // Each row becomes a dictionary keyed by column name; with columns A and B and a row
            // (3, "x") it is {A: 3, B: "x"}. No rows give an empty list, never null.
            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Fetches the services of one service group from PR_GET_LOYALITY_TESTDETAILS, shaped into
        /// row dictionaries.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> Getservices(string srvgroupId)
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_LOYALITY_TESTDETAILS", con);
            cmd.Parameters.AddWithValue("@IP_SERVICE_GROUP_ID", srvgroupId);
            cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);

            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            // If Fill throws, the finally block still closes the connection before the exception
            // leaves the method.
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }


        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string SaveLoyalityPointMapping(string _XML_STRING)
        {
            // The client sends '$' for each double quote, so <r v=$5$/> becomes <r v="5"/>. A
            // literal '$' in the data turns into a quote as well, and a null argument throws here
            // before any connection opens.
            string _strXML = _XML_STRING.Replace('$', '"');
            string MsgText = string.Empty;
            SqlConnection con = null;
            try
            {
                con = new SqlConnection(sCon);
                con.Open();
                SqlCommand cmd = new SqlCommand("PR_INSUPD_LOYALITY_POINTS", con);
                cmd.Parameters.AddWithValue("@IP_XML", _strXML);
                cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
                // The count comes back as text of at most 10 characters, not as a number.
                cmd.Parameters.Add("@OP_COUNT", SqlDbType.NVarChar, 10);
                cmd.Parameters["@OP_COUNT"].Direction = ParameterDirection.Output;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                MsgText = (string)cmd.Parameters["@OP_COUNT"].Value;
                con.Close();
                return MsgText;
            }
            catch (Exception ex)
            {
                con.Close();
                throw;
            }
        }

        /// <summary>
        /// Follows the same flow as the point-mapping save, against
        /// PR_INSUPD_LOYALITY_POINTS_CONVERSION.
        /// </summary>
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string SaveLoyalityConversionMapping(string _XML_STRING)
        {
            // The quotes must be restored before the call, because the procedure receives the XML
            // exactly as rebuilt here.
            string _strXML = _XML_STRING.Replace('$', '"');
            string MsgText = string.Empty;
            SqlConnection con = null;
            try
            {
                con = new SqlConnection(sCon);
                con.Open();
                SqlCommand cmd = new SqlCommand("PR_INSUPD_LOYALITY_POINTS_CONVERSION", con);
                cmd.Parameters.AddWithValue("@IP_XML", _strXML);
                cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
                cmd.Parameters.Add("@OP_COUNT", SqlDbType.NVarChar, 10);
                cmd.Parameters["@OP_COUNT"].Direction = ParameterDirection.Output;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                // Read only after ExecuteNonQuery returns; until then the output holds no value.
                MsgText = (string)cmd.Parameters["@OP_COUNT"].Value;
                con.Close();
                return MsgText;
            }
            catch (Exception ex)
            {
                con.Close();
                throw;
            }
        }

        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string SaveLoyalityUtilizationMapping(string _XML_STRING)
        {
            string _strXML = _XML_STRING.Replace('$', '"');
            string MsgText = string.Empty;
            SqlConnection con = null;
            try
            {
                con = new SqlConnection(sCon);
                con.Open();
                SqlCommand cmd = new SqlCommand("PR_INSUPD_LOYALITY_AMT_UTILIZATION", con);
                cmd.Parameters.AddWithValue("@IP_XML", _strXML);
                cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
                cmd.Parameters.Add("@OP_COUNT", SqlDbType.NVarChar, 10);
                cmd.Parameters["@OP_COUNT"].Direction = ParameterDirection.Output;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                MsgText = (string)cmd.Parameters["@OP_COUNT"].Value;
                con.Close();
                return MsgText;
            }
            catch (Exception ex)
            {
                // Closing before the rethrow stops a failed procedure call from leaving the
                // connection open.
                con.Close();
                throw;
            }
        }

        /// <summary>
        /// Writes exclusion XML through PR_UPD_LOYALITY_EXCLUSION, using the same $-to-quote step
        /// and output read as the other saves.
        /// </summary>
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string SaveEXclusionXml(string _XML_STRING)
        {
            string _strXML = _XML_STRING.Replace('$', '"');
            string MsgText = string.Empty;
            SqlConnection con = null;
            try
            {
                con = new SqlConnection(sCon);
                con.Open();
                SqlCommand cmd = new SqlCommand("PR_UPD_LOYALITY_EXCLUSION", con);
                cmd.Parameters.AddWithValue("@IP_XML", _strXML);
                cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
                cmd.Parameters.Add("@OP_COUNT", SqlDbType.NVarChar, 10);
                cmd.Parameters["@OP_COUNT"].Direction = ParameterDirection.Output;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                MsgText = (string)cmd.Parameters["@OP_COUNT"].Value;
                con.Close();
                return MsgText;
            }
            catch (Exception ex)
            {
                con.Close();
                throw;
            }
        }
        /// <summary>
        /// Lists templates from PR_GET_TEMPLATES and takes no filter from the caller.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> GetLoyalityPoints()
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_TEMPLATES", con);
            cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
            // Open sits outside any try block, so a failed open throws straight out with nothing
            // left to close.
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }

       
       /// <summary>
       /// Loads one template's data by code and flag from PR_GET_TEMPLATE_DATA12; unlike the list
       /// methods, it sends no session id.
       /// </summary>
       [System.Web.Services.WebMethod]
       public static List<object> Gettemplatedataassign(string tempcode, string _flag)
       {
           SqlConnection con = new SqlConnection(sCon);
           SqlCommand cmd = new SqlCommand("PR_GET_TEMPLATE_DATA12", con);
           // A null code leaves the parameter's value null, which SqlClient treats as not supplied
           // rather than as SQL NULL.
           cmd.Parameters.AddWithValue("@IP_TEMP_CD", tempcode);
           cmd.Parameters.AddWithValue("@IP_FLAG", _flag); 
           con.Open();
           cmd.CommandType = CommandType.StoredProcedure;
           SqlDataAdapter da = new SqlDataAdapter(cmd);
           DataTable dt = new DataTable();
           try { da.Fill(dt); }
           finally { con.Close(); }
           List<Object> rows = new List<Object>();

           foreach (DataRow dataRow in dt.Rows)
           {
               Dictionary<String, Object> row = new Dictionary<String, Object>();
               foreach (DataColumn column in dt.Columns)
                   row[column.ColumnName] = dataRow[column];

               rows.Add(row);
           }
           return rows;
       }

        /// <summary>
        /// Lists conversion templates from PR_GET_TEMPLATES_CONVERSION as row dictionaries.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> GetLoyalityPointsconversion()
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_TEMPLATES_CONVERSION", con);
            cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }

        [System.Web.Services.WebMethod]
        public static List<object> LoyalityPointConverse(string tempcodeConvese)
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_TEMPLATES_CONVERSION_EDIT", con);
            cmd.Parameters.AddWithValue("@IP_LP_TEMPLATE_CD", tempcodeConvese);
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Lists utilization templates from PR_GET_TEMPLATES_UTILIZATION, shaped the same way as
        /// the other readers.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> GetLoyalityUtilization()
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_TEMPLATES_UTILIZATION", con);
            cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Loads one utilization template for editing by its template code, through
        /// PR_GET_LOYALITY_AMT_UTILIZATION_EDIT.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> LoyalityPointutilizationedit(string tempcodeUtilization)
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_LOYALITY_AMT_UTILIZATION_EDIT", con);
            cmd.Parameters.AddWithValue("@IP_LP_TEMPLATE_CD", tempcodeUtilization);
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Returns the exclusion test rows and passes no argument other than the session id.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> GetExclusionTestEdit()
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_LOYALITY_EXCLUSION_TESTS", con);
            cmd.Parameters.AddWithValue("@IP_SESSION_ID", 1);
          
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }
        /// <summary>
        /// Asks PR_GET_TEMPLATE_VALID_POINTS about a from-amount under a flag; the amount is sent
        /// as a string, so any conversion to a number happens on the server.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<object> ValidateLoyalityPoints(string Flag , string Fromamount)
        {
            SqlConnection con = new SqlConnection(sCon);
            SqlCommand cmd = new SqlCommand("PR_GET_TEMPLATE_VALID_POINTS", con);
            cmd.Parameters.AddWithValue("@IP_FLAG", Flag);
            cmd.Parameters.AddWithValue("@IP_FROM_AMOUNT", Fromamount);
            con.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try { da.Fill(dt); }
            finally { con.Close(); }
            List<Object> rows = new List<Object>();

            foreach (DataRow dataRow in dt.Rows)
            {
                // Null database values stay as DBNull.Value in the dictionary; they are not
                // converted to null.
                Dictionary<String, Object> row = new Dictionary<String, Object>();
                foreach (DataColumn column in dt.Columns)
                    row[column.ColumnName] = dataRow[column];

                rows.Add(row);
            }
            return rows;
        }
    }
}
