/*
 * Runs the built program end to end and checks what the stub print queue spools. Start launches
 * one process with quoted arguments and points TMPDIR at a fresh folder, so that run's XpsSpool
 * files and any error log land there and nowhere else; Run then reads them back. Option cuts one
 * part's ticket out of the spool text and pulls a feature's option from it, which the first test
 * uses for each part. The other tests check job names, exit codes and the debug log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace XpsPrint.Tests
{
	/// <summary>
	/// Runs the built program as the README starts it: mono on the Xvfb display, ProgramFiles at the
	/// build folder, MONO_IOMAP=all, and a temp folder of each run's own.
	/// </summary>
	public class PrintJobTests
	{
		/// <summary>
		/// Single throws unless the test assembly carries exactly one AssemblyMetadata attribute
		/// keyed AppDir, and that failure surfaces as a type initializer error in each test of this
		/// class.
		/// </summary>
		static readonly string AppDir = typeof( PrintJobTests ).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
		                                    .Single( attribute => attribute.Key == "AppDir" ).Value;
		static readonly string Sample = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "sample.xps" );

		class Run
		{
			public int ExitCode;
			public string TempDir;

			public string[] SpoolFiles
			{
				get
				{
					string folder = Path.Combine( TempDir, "XpsSpool" );
					// A missing folder means the run spooled nothing; returning an empty array
					// instead of throwing lets failing runs be checked with Assert.Empty.
					return Directory.Exists( folder ) ? Directory.GetFiles( folder ) : new string[0];
				}
			}

			public string Spool
			{
				// Single throws when the run spooled no job or more than one, so a test that reads
				// Spool also asserts exactly one job.
				get { return File.ReadAllText( SpoolFiles.Single() ); }
			}
		}

		static Run Start( params string[] arguments )
		{
			// The N format gives 32 hex digits with no hyphens, so each run, even in parallel,
			// gets a folder of its own.
			Run run = new Run { TempDir = Path.Combine( Path.GetTempPath(), "XpsPrintTest-" + Guid.NewGuid().ToString( "N" ) ) };
			Directory.CreateDirectory( run.TempDir );
			// Each argument is wrapped in double quotes so spaces survive: "Report-01 (見積)#"
			// reaches the program as one argument, and an empty string still counts as an
			// argument.
			string commandLine = string.Join( " ", new[] { Path.Combine( AppDir, "SvfXpsPrint.exe" ) }.Concat( arguments )
			                                                .Select( argument => "\"" + argument + "\"" ) );
			ProcessStartInfo info = new ProcessStartInfo( "mono", commandLine ) { UseShellExecute = false };
			info.EnvironmentVariables["ProgramFiles"] = AppDir;
			// Makes mono resolve paths case-insensitively and accept backslashes, as a Windows
			// build expects.
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			// Path.GetTempPath in the child reads TMPDIR, which is what sends the spool folder and
			// the log into run.TempDir.
			info.EnvironmentVariables["TMPDIR"] = run.TempDir;
			using( Process process = Process.Start( info ) )
			{
				// A run still going after 30 seconds is killed and the test fails, so a run that
				// waits for input cannot hang the suite.
				if( !process.WaitForExit( 30000 ) )
				{
					process.Kill();
					Assert.Fail( "the run waits, as on a message box" );
				}
				run.ExitCode = process.ExitCode;
			}
			return run;
		}

		/// <summary>
		/// The option of a feature in the ticket that follows the spool file's line for a part.
		/// </summary>
		static string Option( string spool, string partLine, string feature )
		{
			// The part line must be followed by a newline, so one label cannot match the start of
			// a longer one.
			int start = spool.IndexOf( partLine + Environment.NewLine, StringComparison.Ordinal );
			Assert.True( start >= 0, partLine );
			// Each label written by XpsDocumentWriter starts with a PrintTicketLevel name, all of
			// which begin with Fixed, so the ticket ends where the next label line starts; for the
			// last part it runs to the end of the file.
			int end = spool.IndexOf( Environment.NewLine + "Fixed", start, StringComparison.Ordinal );
			string ticket = end < 0 ? spool.Substring( start ) : spool.Substring( start, end - start );
			// When the feature is absent, Groups[1].Value is an empty string, so the caller's
			// Assert.Equal fails rather than throwing.
			return Regex.Match( ticket, "name=\"psk:" + feature + "\">\\s*<psf:Option name=\"psk:([^\"]+)\"" ).Groups[1].Value;
		}

		[Fact]
		public void PrintsTheBinderWithItsDocumentAndPageTickets()
		{
			// The job name is expected as Report01見積: the hyphen, spaces, parentheses and # are
			// dropped while letters, digits and CJK characters stay.
			Run run = Start( "XpsTest", Sample, "Report-01 (見積)#" );

			Assert.Equal( 0, run.ExitCode );
			string spool = run.Spool;
			Assert.Contains( "Printer: XpsTest" + Environment.NewLine + "Job: Report01見積" + Environment.NewLine, spool );
			// A label is the level name, a space and the part name, as the stub writer builds it.
			string document = "FixedDocumentSequencePrintTicket /FixedDocSeq.fdseq";
			Assert.Equal( "Landscape", Option( spool, document, "PageOrientation" ) );
			Assert.Equal( "TwoSidedLongEdge", Option( spool, document, "Duplexing" ) );
			Assert.Equal( "81", Option( spool, document, "PageScalingFactor" ) );
			Assert.Equal( "Cassette", Option( spool, document, "InputBin" ) );
			Assert.Equal( "Normal", Option( spool, document, "PageResolution" ) );
			Assert.Equal( "StapleTopLeft", Option( spool, document, "Stapling" ) );
			// The two pages must get different tickets: page 1 landscape on A3, page 2 portrait on
			// legal.
			string page1 = "FixedPagePrintTicket /Documents/1/Pages/1.fpage";
			string page2 = "FixedPagePrintTicket /Documents/1/Pages/2.fpage";
			Assert.Equal( "Landscape", Option( spool, page1, "PageOrientation" ) );
			Assert.Equal( "ISOA3", Option( spool, page1, "PageMediaSize" ) );
			Assert.Equal( "Portrait", Option( spool, page2, "PageOrientation" ) );
			Assert.Equal( "NorthAmericaLegal", Option( spool, page2, "PageMediaSize" ) );
		}

		[Fact]
		public void AnEmptySpoolNameTakesTheCleanedTitleElseTheDefaultName()
		{
			// An empty third argument makes the program name the job from the binder itself, here
			// expected with letters and digits only.
			Assert.Contains( "Job: 月次報告書2026年12月第1版" + Environment.NewLine, Start( "XpsTest", Sample, "" ).Spool );

			// The same binder without its core properties part and the relationship to it.
			string withoutCore = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".xps" );
			File.Copy( Sample, withoutCore );
			// Update mode edits the copy in place; the relationship is stripped too so the package
			// no longer points at a part that is gone.
			using( ZipArchive zip = ZipFile.Open( withoutCore, ZipArchiveMode.Update ) )
			{
				zip.GetEntry( "docProps/core.xml" ).Delete();
				using( Stream rels = zip.GetEntry( "_rels/.rels" ).Open() )
				{
					string text = new StreamReader( rels ).ReadToEnd();
					// The stream is truncated before rewriting because the new text is shorter;
					// without this the old tail would stay at the end of the entry.
					rels.SetLength( 0 );
					StreamWriter writer = new StreamWriter( rels );
					writer.Write( Regex.Replace( text, "<Relationship [^>]*core-properties[^>]*>", "" ) );
					// The writer is never disposed, so Flush is what pushes the text into the
					// entry before the using block closes it.
					writer.Flush();
				}
			}
			Run run = Start( "XpsTest", withoutCore, "" );
			// The copy is deleted before the asserts so that a failing assert does not leave it
			// behind.
			File.Delete( withoutCore );
			Assert.Contains( "Job: SVFforWebClient" + Environment.NewLine, run.Spool );
		}

		[Fact]
		public void BadArgumentsAndABinderMissingAPageEndWithTheirStageCodeAndSpoolNothing()
		{
			Run tooFew = Start( "XpsTest", Sample );
			// Only the low 8 bits of the result code reach the exit code: -1101 & 0xFF is 179; two
			// arguments are too few.
			Assert.Equal( -1101 & 0xFF, tooFew.ExitCode );
			Assert.Empty( tooFew.SpoolFiles );

			Run unknownOption = Start( "XpsTest", Sample, "", "/x" );
			// An unknown option gives -1200 & 0xFF, which is 80.
			Assert.Equal( -1200 & 0xFF, unknownOption.ExitCode );
			Assert.Empty( unknownOption.SpoolFiles );

			// Write fails on the missing page, inside the print stage's own error handling.
			string withoutPage = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".xps" );
			File.Copy( Sample, withoutPage );
			using( ZipArchive zip = ZipFile.Open( withoutPage, ZipArchiveMode.Update ) )
			{
				zip.GetEntry( "Documents/1/Pages/2.fpage" ).Delete();
			}
			Run missingPage = Start( "XpsTest", withoutPage, "" );
			File.Delete( withoutPage );
			// -6200 & 0xFF is 200; nothing is spooled because the stub Write reads each page
			// before it calls Spool, and it throws on page 2.
			Assert.Equal( -6200 & 0xFF, missingPage.ExitCode );
			Assert.Empty( missingPage.SpoolFiles );
		}

		[Fact]
		public void OnlyTheDebugOptionWritesTheLogAndNoRunWaitsOnABox()
		{
			// A path that is never created, so the run fails at opening the binder.
			string missing = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".xps" );

			Run withDebug = Start( "XpsTest", missing, "", "/d" );
			Assert.NotEqual( 0, withDebug.ExitCode );
			// With /d the log goes to the run's own temp folder and records the result code.
			string log = File.ReadAllText( Path.Combine( withDebug.TempDir, "SvfXpsPrint_Err.log" ) );
			Assert.Contains( ",ResultCode=-4000", log );

			Run withoutDebug = Start( "XpsTest", missing, "" );
			Assert.Equal( withDebug.ExitCode, withoutDebug.ExitCode );
			// GetFiles looks at the top level only, so this proves that no log file was written
			// without /d.
			Assert.Empty( Directory.GetFiles( withoutDebug.TempDir ) );
		}
	}
}
