// Stand-in for the XPS reading and writing types of ReachFramework and PresentationFramework on
// Windows: XpsDocument follows the package's fixed representation to its sequence, documents and
// pages; XpsDocumentWriter asks for each level's ticket and hands the job to the print queue.
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Serialization;
using System.Xml;

namespace System.Windows.Xps.Serialization
{
	public enum PrintTicketLevel { FixedDocumentSequencePrintTicket, FixedDocumentPrintTicket, FixedPagePrintTicket }
}

namespace System.Windows.Documents.Serialization
{
	public delegate void WritingPrintTicketRequiredEventHandler( object sender, WritingPrintTicketRequiredEventArgs e );

	public class WritingPrintTicketRequiredEventArgs : EventArgs
	{
		readonly PrintTicketLevel level;

		internal WritingPrintTicketRequiredEventArgs( PrintTicketLevel printTicketLevel, PrintTicket printTicket )
		{
			level = printTicketLevel;
			CurrentPrintTicket = printTicket;
		}

		public PrintTicketLevel CurrentPrintTicketLevel
		{
			get { return level; }
		}

		public PrintTicket CurrentPrintTicket { get; set; }
	}
}

namespace System.Windows.Documents
{
	/// <summary>
	/// Keeps the part names of the sequence, its documents and their pages; the pages are read from
	/// the package when the sequence is written, so it must still be open then.
	/// </summary>
	public class FixedDocumentSequence
	{
		internal readonly Package Package;
		internal readonly string PartName;
		internal readonly List<KeyValuePair<string, List<string>>> Documents = new List<KeyValuePair<string, List<string>>>();

		internal FixedDocumentSequence( Package package, string partName )
		{
			Package = package;
			PartName = partName;
		}

		public string Name { get; set; }
	}
}

namespace System.Windows.Xps.Packaging
{
	public class XpsDocument
	{
		const string FixedRepresentation = "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation";
		const string XpsNamespace = "http://schemas.microsoft.com/xps/2005/06";
		readonly Package package;

		public XpsDocument( string path, FileAccess packageAccess, CompressionOption compressionOption )
		{
			package = Package.Open( path, FileMode.Open, packageAccess );
		}

		public FixedDocumentSequence GetFixedDocumentSequence()
		{
			foreach( PackageRelationship relationship in package.GetRelationshipsByType( FixedRepresentation ) )
			{
				Uri sequenceUri = PackUriHelper.ResolvePartUri( new Uri( "/", UriKind.Relative ), relationship.TargetUri );
				FixedDocumentSequence sequence = new FixedDocumentSequence( package, sequenceUri.ToString() );
				foreach( Uri documentUri in References( sequenceUri, "DocumentReference" ) )
				{
					List<string> pages = References( documentUri, "PageContent" ).ConvertAll( page => page.ToString() );
					sequence.Documents.Add( new KeyValuePair<string, List<string>>( documentUri.ToString(), pages ) );
				}
				return sequence;
			}
			return null;
		}

		/// <summary>
		/// The part names that the Source attributes of a part's reference elements point at.
		/// </summary>
		List<Uri> References( Uri partUri, string elementName )
		{
			XmlDocument xml = new XmlDocument();
			using( Stream stream = package.GetPart( partUri ).GetStream( FileMode.Open, FileAccess.Read ) )
			{
				xml.Load( stream );
			}
			List<Uri> uris = new List<Uri>();
			foreach( XmlElement reference in xml.GetElementsByTagName( elementName, XpsNamespace ) )
			{
				uris.Add( PackUriHelper.ResolvePartUri( partUri, new Uri( reference.GetAttribute( "Source" ), UriKind.Relative ) ) );
			}
			return uris;
		}

		public void Close()
		{
			package.Close();
		}
	}
}

namespace System.Windows.Xps
{
	public class XpsDocumentWriter
	{
		readonly PrintQueue queue;

		internal XpsDocumentWriter( PrintQueue printQueue )
		{
			queue = printQueue;
		}

		public event WritingPrintTicketRequiredEventHandler WritingPrintTicketRequired;

		/// <summary>
		/// Asks for the sequence's ticket, then each document's and each page's, reading each page's
		/// markup from the package after its ticket, and spools the job.
		/// </summary>
		public void Write( FixedDocumentSequence fixedDocumentSequence, PrintTicket printTicket )
		{
			List<KeyValuePair<string, PrintTicket>> tickets = new List<KeyValuePair<string, PrintTicket>>();
			tickets.Add( Ticket( PrintTicketLevel.FixedDocumentSequencePrintTicket, fixedDocumentSequence.PartName, printTicket ) );
			foreach( KeyValuePair<string, List<string>> document in fixedDocumentSequence.Documents )
			{
				tickets.Add( Ticket( PrintTicketLevel.FixedDocumentPrintTicket, document.Key, null ) );
				foreach( string page in document.Value )
				{
					tickets.Add( Ticket( PrintTicketLevel.FixedPagePrintTicket, page, null ) );
					using( Stream markup = fixedDocumentSequence.Package.GetPart( new Uri( page, UriKind.Relative ) ).GetStream( FileMode.Open, FileAccess.Read ) )
					{
						new XmlDocument().Load( markup );
					}
				}
			}
			queue.Spool( fixedDocumentSequence.Name, tickets );
		}

		KeyValuePair<string, PrintTicket> Ticket( PrintTicketLevel level, string partName, PrintTicket printTicket )
		{
			WritingPrintTicketRequiredEventArgs e = new WritingPrintTicketRequiredEventArgs( level, printTicket );
			if( WritingPrintTicketRequired != null )
			{
				WritingPrintTicketRequired( this, e );
			}
			return new KeyValuePair<string, PrintTicket>( level + " " + partName, e.CurrentPrintTicket );
		}
	}
}
