/*
 * Searches the remote_event_log table of the EW_ServerDB database on a given MySQL server and maps
 * each matching row to a LogItem. GetExternalEventLogItems normalises the search type and text
 * filters, then builds the SELECT with the date range and source written into the text and the
 * other filters passed as parameters. It hands the query to ExecuteQuery, which opens the
 * connection, reads the rows and closes it. Failures at any step end in an empty or partial list
 * rather than an exception.
 */
using DAL.Interfaces;
using DAL.Services.SystemServices;
using Models;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Text;

namespace DAL
{
    public class ExternalEventLogItemRepository : IExternalEventLogItemRepository
    {
        MySQLEscapeService mySQLEscapeService = new MySQLEscapeService();
        public ExternalEventLogItemRepository()
        {
        }

        public List<LogItem> GetExternalEventLogItems(string server, string searchType, DateTime from, DateTime to, int sourceID, string title, string artist, string cart, string cut, bool exact)
        {
            List<LogItem> returnList = new List<LogItem>();

            string myConnectionString =
            "server=" + server + ";user id=YOUR_DB_USER;password=YOUR_DB_PASSWORD;persistsecurityinfo=True;database=EW_ServerDB";

            // In non-exact mode each LIKE filter is wrapped in %, so the title Love matches any
            // title containing it; in exact mode the pattern is the bare value.
            string wildCard = "%";
            if (exact) wildCard = "";

            if (title == null) title = "";
            if (artist == null) artist = "";
            if (cart == null) cart = "";
            if (cut == null) cut = "";

            // Escaping makes any % or _ the user typed match literally instead of acting as a
            // wildcard; cart and cut are compared with = and are not escaped.
            title = mySQLEscapeService.Escape(title);
            artist = mySQLEscapeService.Escape(artist);

            //Equals business rules anyway.
            if (searchType == "Events") searchType = "Event";
            // The display names Events and Songs And Spots map to the stored Type values that the
            // query tests for.
            if (searchType == "Songs And Spots") searchType = "Songs_Spots";

            //For your convienience.             
            if (searchType == "Songs") searchType = "Song";
            if (searchType == "Spots") searchType = "Spot";

            try
            {
                MySqlConnection sqlConnection = new MySqlConnection(myConnectionString);
                List<MySqlParameter> parameters = new List<MySqlParameter>();
                // The upper bound always uses 23:59:59 of the to day, so a to value of 08:15 still
                // covers that whole day, while the lower bound keeps from's own time of day.
                StringBuilder queryBuilder = new StringBuilder("SELECT * FROM remote_event_log WHERE DateTimeStamp >= '" + from.ToString("yyyy-MM-dd HH:mm:ss") + "' AND DateTimeStamp <= '" + to.ToString("yyyy-MM-dd 23:59:59") + "' AND Source = " + sourceID);

                if (searchType != "All")
                {
                    // Songs_Spots is matched by two exact Type values; other types go through
                    // LIKE, so with wildcards Song becomes %Song% and matches any Type containing
                    // Song.
                    if (searchType == "Songs_Spots")
                    {
                        queryBuilder.Append(" AND (Type = 'Song' OR Type = 'Spot')");
                    }
                    else
                    {
                        queryBuilder.Append(" AND (Type LIKE @type)");
                        parameters.Add(new MySqlParameter("@type", wildCard + searchType + wildCard));
                    }
                }

                if (title != "")
                {
                    queryBuilder.Append(" AND (Title LIKE @title)");
                    parameters.Add(new MySqlParameter("@title", wildCard + title + wildCard));
                }

                if (artist != "")
                {
                    queryBuilder.Append(" AND (Artist LIKE @artist)");
                    parameters.Add(new MySqlParameter("@artist", wildCard + artist + wildCard));
                }

                if (cart != "")
                {
                    queryBuilder.Append(" AND (Cart = @cart)");
                    parameters.Add(new MySqlParameter("@cart", cart));

                    // Cut only narrows the search when a cart is also given.
                    if (cut != "")
                    {
                        queryBuilder.Append(" AND (Cut = @cut)");
                        parameters.Add(new MySqlParameter("@cut", cut));
                    }
                }

                // Rows come back oldest first.
                queryBuilder.Append(" ORDER BY DateTimeStamp;");

                returnList = ExecuteQuery(sqlConnection, queryBuilder, parameters);
            }
            catch (Exception ex)
            {
                //Does not return a bad status code 
                //Allows for the process flow to notify the user of all instances when an error occures and or when nothing is found.
                //Method should never return null, or a non-handeled exception.                
            }

            return returnList;
        }

        public void AddExternalEventLogItems(List<LogItem> logItems)
        {
        }

        /// <summary>
        /// Runs the built query with its parameters and returns one LogItem per row; the connection
        /// is closed and disposed both when opening fails and after reading ends.
        /// </summary>
        private List<LogItem> ExecuteQuery(MySqlConnection connection, StringBuilder queryStringBuilder, List<MySqlParameter> parameters)
        {
            List<LogItem> returnList = new List<LogItem>();

            try
            {
                connection.Open();
            }
            catch (Exception ex)
            {
                // An open failure yields an empty list, which the caller returns as if nothing had
                // been found.
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }

                //This can happen when the eventLog isn't running.
                return returnList;
            }

            MySqlDataReader rdr;
            try
            {
                MySqlCommand cmd = new MySqlCommand();
                cmd.Connection = connection;
                cmd.CommandText = queryStringBuilder.ToString();
                foreach (MySqlParameter parameter in parameters)
                    cmd.Parameters.Add(parameter);

                rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    object temp;
                    // ID is cast directly and must come back as a 64-bit integer; any cast or read
                    // error ends the loop in the catch below, keeping the rows already added.
                    LogItem _logItem = new LogItem() { ID = (Int64)rdr["ID"] };

                    temp = rdr["Title"];
                    // DB NULL comes back as DBNull.Value, not null; a NULL column keeps the
                    // LogItem's default.
                    if (temp != DBNull.Value)
                        _logItem.Title = (string)temp;

                    temp = rdr["Artist"];
                    if (temp != DBNull.Value)
                        _logItem.Artist = (string)temp;

                    temp = rdr["Type"];
                    if (temp != DBNull.Value)
                        _logItem.Type = (string)temp;

                    temp = rdr["Event"];
                    if (temp != DBNull.Value)
                        _logItem.Event = (string)temp;

                    temp = rdr["DateTimeStamp"];
                    if (temp != DBNull.Value)
                        _logItem.DateTimeStamp = (DateTime)temp;

                    temp = rdr["Cart"];
                    if (temp != DBNull.Value)
                        _logItem.Cart = (string)temp;

                    temp = rdr["Cut"];
                    if (temp != DBNull.Value)
                        _logItem.Cut = (string)temp;

                    temp = rdr["Status"];
                    if (temp != DBNull.Value)
                        _logItem.Status = (string)temp;

                    // Source is unboxed as a 32-bit int, so the column must arrive as that type.
                    temp = rdr["Source"];
                    if (temp != DBNull.Value)
                        _logItem.Source = (int)temp;

                    temp = rdr["SourceName"];
                    if (temp != DBNull.Value)
                        _logItem.SourceName = (string)temp;

                    temp = rdr["SentFrom"];
                    if (temp != DBNull.Value)
                        _logItem.SentFrom = (string)temp;

                    returnList.Add(_logItem);
                }
            }
            catch (Exception ex)
            {
            }

            connection.Close();

            connection.Dispose();

            return returnList;
        }
    }
}
