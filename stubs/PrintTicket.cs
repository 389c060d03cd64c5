// Stand-in for System.Printing's PrintTicket, PageResolution, PageMediaSize and enums (ReachFramework
// and System.Printing on Windows). A ticket keeps one option a feature and reads and writes it as Print
// Schema XML: <psf:Feature name="psk:NAME"><psf:Option name="psk:VALUE"/></psf:Feature>.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace System.Printing
{
	/// <summary>
	/// Only two orientations here, without the Unknown that System.Printing puts first, so the
	/// enum's zero default is Portrait rather than Unknown.
	/// </summary>
	public enum PageOrientation { Portrait, Landscape }
	public enum Duplexing { Unknown, OneSided, TwoSidedShortEdge, TwoSidedLongEdge }
	public enum PageMediaSizeName { JapanHagakiPostcard, ISOA5, ISOA4, ISOA3, JISB5, JISB4, NorthAmericaLetter, NorthAmericaLegal }
	public enum InputBin { AutoSelect, AutoSheetFeeder, Cassette, Manual, Tractor }
	public enum PageQualitativeResolution { Default, Draft, Normal, High }
	public enum Stapling { None, StapleTopLeft, StapleDualLeft }
	public enum OutputColor { Unknown, Color, Grayscale, Monochrome }
	public enum OutputQuality { Text, Photographic }
	/// <summary>
	/// System.Printing also has Unknown and Uncollated.
	/// </summary>
	public enum Collation { Collated }

	/// <summary>
	/// Keeps only the qualitative level; System.Printing's PageResolution also has X and Y in dots
	/// per inch.
	/// </summary>
	public sealed class PageResolution
	{
		readonly PageQualitativeResolution resolution;

		public PageResolution( PageQualitativeResolution qualitative )
		{
			resolution = qualitative;
		}

		public override string ToString()
		{
			return resolution.ToString();
		}
	}

	public sealed class PageMediaSize
	{
		readonly PageMediaSizeName size;

		public PageMediaSize( PageMediaSizeName mediaSizeName )
		{
			size = mediaSizeName;
		}

		public override string ToString()
		{
			return size.ToString();
		}
	}

	public sealed class PrintTicket
	{
		const string Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
		const string Psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
		readonly Dictionary<string, string> options = new Dictionary<string, string>();

		public PrintTicket()
		{
		}

		public PrintTicket( Stream xmlStream )
		{
			XmlDocument xml = new XmlDocument();
			xml.Load( xmlStream );
			foreach( XmlElement feature in xml.DocumentElement.GetElementsByTagName( "Feature", Psf ) )
			{
				XmlElement option = (XmlElement)feature.GetElementsByTagName( "Option", Psf )[0];
				options[Keyword( feature )] = Keyword( option );
			}
		}

		public OutputQuality? OutputQuality { get { return Get<OutputQuality>(); } set { Set( value ); } }
		public PageOrientation? PageOrientation { get { return Get<PageOrientation>(); } set { Set( value ); } }
		public Duplexing? Duplexing { get { return Get<Duplexing>(); } set { Set( value ); } }
		/// <summary>
		/// Write-only here, as are PageResolution and PageMediaSize below, unlike System.Printing,
		/// where all three can be read.
		/// </summary>
		public int? PageScalingFactor { set { Set( value ); } }
		public InputBin? InputBin { get { return Get<InputBin>(); } set { Set( value ); } }
		public Stapling? Stapling { get { return Get<Stapling>(); } set { Set( value ); } }
		public Collation? Collation { get { return Get<Collation>(); } set { Set( value ); } }

		public PageResolution PageResolution { set { Set( value ); } }
		public PageMediaSize PageMediaSize { set { Set( value ); } }

		public MemoryStream GetXmlStream()
		{
			MemoryStream stream = new MemoryStream();
			using( XmlWriter writer = XmlWriter.Create( stream, new XmlWriterSettings { Indent = true } ) )
			{
				writer.WriteStartElement( "psf", "PrintTicket", Psf );
				writer.WriteAttributeString( "xmlns", "psk", null, Psk );
				writer.WriteAttributeString( "version", "1" );
				foreach( KeyValuePair<string, string> option in options )
				{
					writer.WriteStartElement( "Feature", Psf );
					writer.WriteAttributeString( "name", "psk:" + option.Key );
					writer.WriteStartElement( "Option", Psf );
					writer.WriteAttributeString( "name", "psk:" + option.Value );
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			stream.Position = 0;
			return stream;
		}

		static string Keyword( XmlElement element )
		{
			string name = element.GetAttribute( "name" );
			return name.Substring( name.IndexOf( ':' ) + 1 );
		}

		/// <summary>
		/// The option of an enum-valued feature, or null when the ticket does not set it.
		/// </summary>
		T? Get<T>( [CallerMemberName] string feature = null ) where T : struct
		{
			string option;
			if( !options.TryGetValue( feature, out option ) )
			{
				return null;
			}
			return (T)Enum.Parse( typeof( T ), option );
		}

		void Set( object value, [CallerMemberName] string feature = null )
		{
			if( value == null )
			{
				options.Remove( feature );
			}
			else
			{
				options[feature] = Convert.ToString( value, CultureInfo.InvariantCulture );
			}
		}
	}
}
