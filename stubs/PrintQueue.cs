// Stand-in for System.Printing's print servers, queues and capabilities (System.Printing on Windows).
// A queue reports every feature that the program looks for, lists the printers that
// System.Drawing.Printing reports as installed, and spools each job as a text file in the folder
// XpsSpool under the temp folder.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Xps;

namespace System.Printing
{
	public class PrintServer
	{
		readonly string serverName;

		public PrintServer( string path )
		{
			serverName = path;
		}

		internal string QueueFullName( string queueName )
		{
			return serverName == null ? queueName : serverName + @"\" + queueName;
		}

		/// <summary>
		/// Any name gives a queue here, unlike System.Printing, which throws a PrintQueueException
		/// when the server has no such queue.
		/// </summary>
		public PrintQueue GetPrintQueue( string printQueueName )
		{
			return new PrintQueue( this, printQueueName );
		}

		public PrintQueueCollection GetPrintQueues()
		{
			List<PrintQueue> queues = new List<PrintQueue>();
			// Lists installed printers whatever the server name, unlike System.Printing, which
			// asks the given server for its queues.
			foreach( string printerName in PrinterSettings.InstalledPrinters )
			{
				queues.Add( new PrintQueue( this, printerName ) );
			}
			return new PrintQueueCollection( queues );
		}
	}

	public sealed class LocalPrintServer : PrintServer
	{
		public LocalPrintServer() : base( null )
		{
		}
	}

	public sealed class PrintQueueCollection : IEnumerable<PrintQueue>
	{
		readonly List<PrintQueue> queues;

		internal PrintQueueCollection( List<PrintQueue> printQueues )
		{
			queues = printQueues;
		}

		public IEnumerator<PrintQueue> GetEnumerator()
		{
			return queues.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class PrintQueue
	{
		readonly string fullName;

		public PrintQueue( PrintServer printServer, string printQueueName )
		{
			fullName = printServer.QueueFullName( printQueueName );
		}

		public PrintTicket DefaultPrintTicket
		{
			// An empty ticket each time in this stub, where System.Printing gives the queue's
			// default settings.
			get { return new PrintTicket(); }
		}

		public PrintCapabilities GetPrintCapabilities()
		{
			return new PrintCapabilities();
		}

		public static XpsDocumentWriter CreateXpsDocumentWriter( PrintQueue printQueue )
		{
			return new XpsDocumentWriter( printQueue );
		}

		/// <summary>
		/// Writes the job: the printer, the job name, then each ticket's label and its XML.
		/// </summary>
		internal void Spool( string jobName, List<KeyValuePair<string, PrintTicket>> tickets )
		{
			string folder = Path.Combine( Path.GetTempPath(), "XpsSpool" );
			Directory.CreateDirectory( folder );
			string file = Path.Combine( folder, DateTime.Now.ToString( "yyyyMMdd-HHmmss-fffffff" ) + ".txt" );
			using( StreamWriter writer = new StreamWriter( file ) )
			{
				writer.WriteLine( "Printer: " + fullName );
				writer.WriteLine( "Job: " + jobName );
				foreach( KeyValuePair<string, PrintTicket> ticket in tickets )
				{
					writer.WriteLine( ticket.Key );
					if( ticket.Value != null )
					{
						writer.WriteLine( new StreamReader( ticket.Value.GetXmlStream() ).ReadToEnd() );
					}
				}
			}
		}
	}

	/// <summary>
	/// Empty here; the System.Printing class has MinimumScale and MaximumScale.
	/// </summary>
	public sealed class PageScalingFactorRange
	{
	}

	public sealed class PrintCapabilities
	{
		internal PrintCapabilities()
		{
		}

		public ReadOnlyCollection<Duplexing> DuplexingCapability
		{
			get { return List( Duplexing.OneSided, Duplexing.TwoSidedLongEdge, Duplexing.TwoSidedShortEdge ); }
		}

		public PageScalingFactorRange PageScalingFactorRange
		{
			get { return new PageScalingFactorRange(); }
		}

		public ReadOnlyCollection<InputBin> InputBinCapability
		{
			get { return List( InputBin.AutoSelect, InputBin.AutoSheetFeeder, InputBin.Cassette, InputBin.Manual, InputBin.Tractor ); }
		}

		public ReadOnlyCollection<PageResolution> PageResolutionCapability
		{
			get
			{
				return List( new PageResolution( PageQualitativeResolution.Draft ), new PageResolution( PageQualitativeResolution.Normal )
				           , new PageResolution( PageQualitativeResolution.High ) );
			}
		}

		public ReadOnlyCollection<Stapling> StaplingCapability
		{
			get { return List( Stapling.None, Stapling.StapleTopLeft, Stapling.StapleDualLeft ); }
		}

		public ReadOnlyCollection<Collation> CollationCapability
		{
			get { return List( Collation.Collated ); }
		}

		static ReadOnlyCollection<T> List<T>( params T[] items )
		{
			return new ReadOnlyCollection<T>( items );
		}
	}
}
