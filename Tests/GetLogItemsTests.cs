/*
 * Tests GetLogItems against the remote_event_log table: each test inserts rows over its own MySQL
 * connection, queries through the service and compares what comes back. Rows go under a random
 * source number or the one after it, and Dispose deletes both. Tests therefore see neither each
 * other's rows nor those left by an earlier run. Titles passes the same day as start and end, so
 * one calendar day is searched.
 */
using EWServiceLibrary;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs against the local event log database that DAL/EW_ServerDB.sql creates; each test adds
    /// rows under a source number of its own and removes them after.
    /// </summary>
    public class GetLogItemsTests : IDisposable
    {
        // The user and password that ExternalEventLogItemRepository's connection string names.
        const string Connection = "server=localhost;user id=YOUR_DB_USER;password=YOUR_DB_PASSWORD;database=EW_ServerDB";
        static readonly DateTime Day = new DateTime(2024, 3, 5);
        /// <summary>
        /// The upper bound keeps source + 1 below int.MaxValue, 2147483647.
        /// </summary>
        readonly int source = new Random().Next(1000000, 2000000000);
        readonly EWService service = new EWService();

        void Run(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(Connection))
            {
                connection.Open();
                // Passing values as parameters keeps titles holding % or _ as plain data in the
                // inserted rows.
                MySqlCommand command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        void Add(string title, DateTime at, string type = "Song", string artist = "", string cart = "", string cut = "", int sourceOffset = 0)
        {
            // sourceOffset 1 writes the row under the neighbouring source, which the service must
            // leave out.
            Run("INSERT INTO remote_event_log (Title, DateTimeStamp, Type, Artist, Cart, Cut, Source) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                title, at, type, artist, cart, cut, source + sourceOffset);
        }

        public void Dispose()
        {
            // Clears both source numbers used, including rows that a failed assertion left behind.
            Run("DELETE FROM remote_event_log WHERE Source = @p0 OR Source = @p1", source, source + 1);
        }

        List<string> Titles(string searchType = "All", string title = "", string artist = "", string cart = "", string cut = "", bool exact = false)
        {
            // Start and end are the same day, so the range covers that whole day.
            return service.GetLogItems("localhost", searchType, Day, Day, source, title, artist, cart, cut, exact).Select(i => i.Title).ToList();
        }

        [Fact]
        public void GetLogItems_gives_one_sources_rows_of_the_date_range_in_time_order()
        {
            Add("Second", Day.AddHours(11));
            Add("First", Day.AddHours(9), "Spot", "Ella");
            // A NULL artist in the table is expected back as an empty string.
            Add("No artist", Day.AddHours(10), artist: null);
            // 23:59:59 is kept and midnight of the next day is not, so the end date counts through
            // its last second.
            Add("Last second", Day.AddDays(1).AddSeconds(-1));
            Add("Next day", Day.AddDays(1));
            Add("Other source", Day.AddHours(10), sourceOffset: 1);

            // Null filters are expected to act as no filter at all.
            List<Models.LogItem> items = service.GetLogItems("localhost", "All", Day, Day, source, null, null, null, null, false).ToList();

            Assert.Equal(new[] { "First", "No artist", "Second", "Last second" }, items.Select(i => i.Title));
            // Source is compared as the int it was stored as.
            Assert.Equal(new object[] { "Ella", "Spot", Day.AddHours(9), source }, new object[] { items[0].Artist, items[0].Type, items[0].DateTimeStamp, items[0].Source });
            Assert.Equal("", items[1].Artist);
        }

        [Theory]
        [InlineData("Songs And Spots", new[] { "Song", "Spot" })]
        [InlineData("Events", new[] { "Event" })]
        public void GetLogItems_keeps_only_the_types_of_the_search(string searchType, string[] expected)
        {
            Add("Song", Day.AddHours(9), "Song");
            Add("Spot", Day.AddHours(10), "Spot");
            Add("Event", Day.AddHours(11), "Event");

            // "Songs And Spots" keeps the Song and Spot rows and "Events" keeps only the Event
            // row, still in time order.
            Assert.Equal(expected, Titles(searchType));
        }

        [Fact]
        public void GetLogItems_matches_title_and_artist_as_a_part_and_only_whole_when_exact()
        {
            Add("Blue Moon", Day.AddHours(9), artist: "Ella Fitzgerald");
            Add("Sunrise", Day.AddHours(10), artist: "Norah Jones");

            Assert.Equal(new[] { "Blue Moon" }, Titles(title: "Moon"));
            Assert.Equal(new[] { "Sunrise" }, Titles(artist: "Jones"));
            // With exact set, "Moon" no longer matches "Blue Moon", because the whole title must
            // match.
            Assert.Empty(Titles(title: "Moon", exact: true));
            Assert.Equal(new[] { "Blue Moon" }, Titles(title: "Blue Moon", artist: "Ella Fitzgerald", exact: true));
        }

        [Fact]
        public void GetLogItems_matches_percent_and_underscore_in_a_title_literally()
        {
            Add("50% Off", Day.AddHours(9));
            Add("50 Cents Off", Day.AddHours(10));
            Add("A_B", Day.AddHours(11));
            Add("AxB", Day.AddHours(12));

            // A LIKE wildcard would also match "50 Cents Off", so only the literal "50%" may be
            // returned.
            Assert.Equal(new[] { "50% Off" }, Titles(title: "50%"));
            // Likewise _ must not stand for any one character, which would also match AxB.
            Assert.Equal(new[] { "A_B" }, Titles(title: "A_B"));
        }

        [Fact]
        public void GetLogItems_filters_the_cut_only_together_with_the_cart()
        {
            Add("C1 cut 1", Day.AddHours(9), cart: "C1", cut: "1");
            Add("C1 cut 2", Day.AddHours(10), cart: "C1", cut: "2");
            Add("C2 cut 1", Day.AddHours(11), cart: "C2", cut: "1");

            // A cut without a cart does not filter, so all three rows come back.
            Assert.Equal(3, Titles(cut: "1").Count);
            Assert.Equal(new[] { "C1 cut 2" }, Titles(cart: "C1", cut: "2"));
        }

        [Fact]
        public void GetLogItems_from_a_server_that_does_not_answer_is_empty()
        {
            Add("Song", Day.AddHours(9));

            // Expects an empty result, not an exception, when the given host does not serve the
            // database.
            Assert.Empty(service.GetLogItems("127.0.0.2", "All", Day, Day, source, "", "", "", "", false));
        }
    }
}
