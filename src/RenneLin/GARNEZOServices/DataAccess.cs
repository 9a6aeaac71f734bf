using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace RenneLin.GARNEZOServices
{
    public class DataAccess
    {
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;

        public DataSet ExecuteSP(string procName)
        {
            return ExecuteSP(procName, new Dictionary<string, object>());
        }

        public DataSet ExecuteSP(string procName, Dictionary<string, object> parameters)
        {
            return Run(() =>
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand(procName, con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    con.Open();
                    SqlCommandBuilder.DeriveParameters(cmd);
                    List<SqlParameter> declared = new List<SqlParameter>();
                    foreach (SqlParameter p in cmd.Parameters)
                        declared.Add(p);
                    cmd.Parameters.Clear();

                    List<KeyValuePair<string, SqlParameter>> outputs = new List<KeyValuePair<string, SqlParameter>>();
                    foreach (var item in parameters)
                    {
                        string name = item.Key.StartsWith("@") ? item.Key : "@" + item.Key;
                        SqlParameter param = cmd.Parameters.AddWithValue(name, item.Value ?? DBNull.Value);
                        SqlParameter match = declared.Find(p => string.Equals(p.ParameterName, name, StringComparison.OrdinalIgnoreCase));
                        if (match != null && (match.Direction == ParameterDirection.Output || match.Direction == ParameterDirection.InputOutput))
                        {
                            param.Direction = ParameterDirection.InputOutput;
                            param.SqlDbType = match.SqlDbType;
                            param.Size = match.Size > 0 ? match.Size : -1;
                            outputs.Add(new KeyValuePair<string, SqlParameter>(item.Key, param));
                        }
                    }

                    DataSet ds = new DataSet();
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                    foreach (var output in outputs)
                        parameters[output.Key] = output.Value.Value == DBNull.Value ? null : output.Value.Value;
                    return ds;
                }
            });
        }

        public DataSet Execute(string sql, Dictionary<string, object> parameters = null)
        {
            return Run(() =>
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                using (SqlDataAdapter da = new SqlDataAdapter(sql, con))
                {
                    foreach (var item in parameters ?? new Dictionary<string, object>())
                        da.SelectCommand.Parameters.AddWithValue(item.Key, item.Value ?? DBNull.Value);
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    return ds;
                }
            });
        }

        public int ExecuteNonQuery(string sql, Dictionary<string, object> parameters)
        {
            return Run(() =>
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    foreach (var item in parameters)
                        cmd.Parameters.AddWithValue(item.Key.StartsWith("@") ? item.Key : "@" + item.Key, item.Value ?? DBNull.Value);
                    con.Open();
                    return cmd.ExecuteNonQuery();
                }
            });
        }

        // Mono's SqlException.Message repeats the server's message after a line break, which ends the script
        // string that the pages show a message in; the server's message is passed on once.
        private static T Run<T>(Func<T> work)
        {
            try
            {
                return work();
            }
            catch (SqlException ex) when (ex.Errors.Count > 0)
            {
                throw new DataException(ex.Errors[0].Message, ex);
            }
        }
    }
}
