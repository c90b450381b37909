/*
 * Checks that ExportResultsPresenter, driven through a DialogView, writes only the ticked result
 * sets in each export type and style, and that the string and bool setting lookups fall back to
 * their defaults. The first test walks one dialog through a sequence in which each export rewrites
 * or adds files that are read back, so later assertions rely on the state left by earlier steps.
 * Factory collects the errors and messages that the presenter reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Models;
using Models.Extensions;
using Presenters;
using Services;
using Xunit;

namespace SuperQuery.Tests
{
    public class ExportAndRulesTests : AppTest
    {
        public ExportAndRulesTests(StandInFixture standIn) : base(standIn) { }

        /// <summary>
        /// Every row must give an Id and a Name, so each export starts from the known header
        /// Id,Name; the server name "srv" is what the server-name file style puts into the file
        /// name.
        /// </summary>
        private static Database WithRows(string name, params object[][] rows)
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(long));
            table.Columns.Add("Name", typeof(string));
            foreach (var row in rows) table.Rows.Add(row);
            return new Database(new Server("srv", Guid.Empty, new Dictionary<string, string>()), name) { Result = new QueryResult(table, Guid.Empty) };
        }

        private string Read(string fileName)
        {
            // Newlines are normalised to \n so the expected strings hold on any platform.
            return File.ReadAllText(PathOf(fileName)).Replace(Environment.NewLine, "\n");
        }

        [Fact]
        public void ExportWritesTheTickedResultSetsInTheChosenTypeAndStyle()
        {
            var databases = new List<Database>
            {
                WithRows("Sales", new object[] { 1L, "a,b" }, new object[] { 2L, "say \"hi\"" }),
                WithRows("Stock", new object[] { 3L, DBNull.Value }),
                new Database(new Server("srv", Guid.Empty, new Dictionary<string, string>()), "Notes") { Result = new QueryResult("Query succeeded", Guid.Empty) }
            };
            var dialog = new DialogView();
            var export = new ExportResultsPresenter(dialog, databases);
            // Notes has a text result and no table, so it is not offered for export.
            Assert.Equal(new[] { "Sales", "Stock" }, dialog.AvailableDatabases.Select(db => db.DatabaseName));

            Assert.False(export.ExportData());
            // Both missing inputs are reported together in one error, joined by a newline, and
            // nothing is written.
            Assert.Equal("You need to enter an file to export the data to\nYou need to select at least one result set to export", Assert.Single(Factory.Errors));

            dialog.ExportFile = PathOf("out.csv");
            export.SelectAll();
            dialog.ExportType = QueryExportType.CSV;
            dialog.ExportStyle = QueryExportStyle.HeaderSameFile;
            Assert.True(export.ExportData());
            // Trace: "a,b" is quoted because it holds the separator, the quotes around hi are
            // doubled inside a quoted field, DBNull becomes an empty field, and HeaderSameFile
            // repeats the header before each result set.
            Assert.Equal("Id,Name\n1,\"a,b\"\n2,\"say \"\"hi\"\"\"\nId,Name\n3,\n", Read("out.csv"));
            Assert.Equal("Export completed successfully", Assert.Single(Factory.Messages));

            dialog.ExportType = QueryExportType.Tab;
            dialog.ExportStyle = QueryExportStyle.NoHeaderSameFile;
            export.ExportData();
            // With tabs, "a,b" no longer needs quoting, but a value holding quotes is still quoted
            // with its quotes doubled, and no header is written.
            Assert.Equal("1\ta,b\n2\t\"say \"\"hi\"\"\"\n3\t\n", Read("out.csv"));

            dialog.ExportStyle = QueryExportStyle.HeaderSeperateFileServerName;
            export.ExportData();
            // The separate-file styles derive each file name from the chosen path; only Stock's
            // file is checked here.
            Assert.Equal("Id\tName\n3\t\n", Read("out srv - Stock.csv"));

            dialog.ExportStyle = QueryExportStyle.HeaderSeperateFileDatabaseName;
            export.SelectNone();
            // Index 1 is Stock, because Notes is not offered; ticking is done through the result's
            // SelectedForExport flag.
            dialog.AvailableDatabases[1].Result.SelectedForExport = true;
            export.ExportData();
            Assert.Equal("Id\tName\n3\t\n", Read("out Stock 1.csv"));
            // Sales was unticked by SelectNone, so no file is written for it.
            Assert.False(File.Exists(PathOf("out Sales 1.csv")));
        }

        [Fact]
        public void ExportReportsAFileThatCannotBeWritten()
        {
            var dialog = new DialogView();
            var export = new ExportResultsPresenter(dialog, new List<Database> { WithRows("Sales") });
            export.SelectAll();
            dialog.ExportFile = PathOf(Path.Combine("missing", "out.csv"));
            dialog.ExportStyle = QueryExportStyle.HeaderSeperateFileServerName;
            Assert.False(export.ExportData());
            // The folder in the path does not exist, so the export fails and the error names it.
            Assert.Contains("missing", Assert.Single(Factory.Errors));
        }

        [Fact]
        public void ConnectionSettingsFallBackToTheirDefaults()
        {
            var settings = new Dictionary<string, string> { { "UserName", null }, { "Password", "pw" }, { "WindowsAuthentication", "FALSE" }, { "Flag", "yes" } };
            // A key holding null gives the default, just as a missing key does.
            Assert.Equal("", settings.GetString("UserName", ""));
            Assert.Equal("pw", settings.GetString("Password", ""));
            Assert.Equal("x", settings.GetString("Missing", "x"));
            // "FALSE" in capitals is still read as false, overriding the true default.
            Assert.False(settings.GetBool("WindowsAuthentication", true));
            Assert.True(settings.GetBool("Flag", true));
            Assert.True(settings.GetBool("Missing", true));
        }
    }
}
