/*
 * Prints one XPS file to a named printer from a hidden form. When the form is first shown,
 * Form1_Shown reads the command line, scans the package for per-page property parts and the core
 * title, resolves a local or network print queue, opens the document and hands it to an
 * XpsDocumentWriter. The page property tables collected by getSvfProp drive two tickets: the first
 * table sets the document-level ticket, and the writer's ticket event fills each page's ticket in
 * page order. Most steps first store a progress number in XpsLogOut.fResultCode, so the number
 * left there when an exception reaches the catch becomes, negated, the exit code returned by
 * Program.Main.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Text.RegularExpressions;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Printing;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Collections;
using System.Management;

namespace XpsPrint
{
	public class FormXpsPrint : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.ComponentModel.BackgroundWorker backgroundWorker1;

//2010/07/05	Default SpooleName
		private string DefDocumentName = "SVFforWebClient";
	
		/// <summary>
		/// Holds the full command line from Environment.GetCommandLineArgs, so index 0 is the
		/// executable and the printer name is at index 1. It must be set before the form is shown.
		/// </summary>
		private string[] args;
		public string[] arguments
		{
			get
			{
				return args;
			}
			set
			{
				args = value;
			}
		}
		private string XpsPrinterName;      // プリンタ名
		private string XpsDocumentPath;     // 印刷対象のファイル名
		private string XpsDocumentName;     // スプール名
		/// <summary>
		/// Scratch table shared by several methods. getSvfPropData writes into whatever table it
		/// holds while a page part is parsed, and setDocLevelProp and setPageLevelProp read this
		/// field rather than their parameter, so callers assign it just before calling them.
		/// </summary>
		Hashtable HtPageProp;
		/// <summary>
		/// Holds one attribute table per page-property part, in the order the package enumerates
		/// its parts. Index i is applied to the i-th fixed page written.
		/// </summary>
		System.Collections.ArrayList AlPageProp;
		int NoCntPage = 0;
		/// <summary>
		/// Index of the next fixed page in WritingPrintTicketRequired. It starts at 0 and advances
		/// once per page-level event.
		/// </summary>
		int Icnt = 0;
		XpsDocumentWriter XpsDocWriter;
		PrintTicket DocDefaultPrintTicket;
		PrintCapabilities PrintCapabilites;
		FixedDocumentSequence FixDocSeq;

		public FormXpsPrint()
		{
			this.InitializeComponent();
			//初期処理
			this.Opacity = 0;
			this.ShowInTaskbar = false;
		}

		/// <summary>
		/// Runs the whole job on the UI thread inside the Shown event, and the order matters.
		/// getCmdArg must fill XpsDocumentName before getSvfProp reads it, and the capabilities and
		/// the writer must exist before fixedDocPrint uses them.
		/// </summary>
		private void Form1_Shown(object sender, EventArgs e)
		{
			XpsDocument xpsDoc = null;
			XpsLogOut.fResultCode = 1000;
			try
			{
				//コマンドラインの取得
				this.getCmdArg();

				//印刷プロパティの取得
				getSvfProp(XpsDocumentPath);

				PrintQueue printQueue;

				//プリンタの確認とプリンタキューの取得
				PrintDocument printDoc = new PrintDocument();
				String tempPrinter = printDoc.PrinterSettings.PrinterName;  // デフォルトプリンタを保存
				printDoc.PrinterSettings.PrinterName = XpsPrinterName;
				// Assigning the name and then checking IsValid tells whether that name is an
				// installed printer. An invalid name goes to the else branch and throws.
				if( printDoc.PrinterSettings.IsValid )
				{
				    // A name beginning with two backslashes is treated as a server path and split
				    // at its last backslash. For \\host\queue, LastIndexOf gives 6, so ServerName
				    // is \\host and PrinterName is queue.
				    if( this.XpsPrinterName.StartsWith( @"\\" ) )
				    {
				    	XpsLogOut.outMessage( "Networkprinter:[" + XpsPrinterName + "]" );
				        String ServerName = XpsPrinterName.Remove( XpsPrinterName.LastIndexOf( @"\" ) );
				        String PrinterName = XpsPrinterName.Remove( 0, XpsPrinterName.LastIndexOf( @"\" ) + 1 );
				    	XpsLogOut.outMessage( "ServerName:[" + ServerName + "]" );
				    	XpsLogOut.outMessage( "PrinterName:[" + PrinterName + "]" );
				        PrintServer printServer = new PrintServer( ServerName );
				        printQueue = new PrintQueue( printServer,  PrinterName );
				    }
				    else
				    {
				    	XpsLogOut.outMessage( "LocalPrintServer:[" + XpsPrinterName + "]" );
				        LocalPrintServer printServer = new LocalPrintServer();     // ローカルプリントサーバ
				        printQueue = printServer.GetPrintQueue( XpsPrinterName );
				    }
				}
				else
				{
					// The printer check runs after the property scan, so this bumps whatever code
					// that scan left by one; for example 4200 becomes 4201.
					XpsLogOut.fResultCode++;
					throw new Exception( "プリンタの指定が不正です。[" + XpsPrinterName + "]" );
				}

				// 指定されたファイル名、ファイルのアクセス方法、コードの圧縮形式でXPSドキュメントを開く
				CompressionOption compOpt = CompressionOption.Maximum;
				// Opened read-only. getSvfProp has already opened and closed the same file as a
				// Package, so the file is read twice.
				xpsDoc = new XpsDocument( XpsDocumentPath, FileAccess.Read, compOpt );

				// XPSドキュメントからドキュメントのシーケンス（一連のページ）を取得
				FixDocSeq = xpsDoc.GetFixedDocumentSequence();
				// A package without a fixed document sequence is rejected, and the current code is
				// bumped by one.
				if( FixDocSeq == null )
				{
					XpsLogOut.fResultCode++;
					throw new Exception( "指定されたドキュメントの形式は不正です。" );
				}
				
				// Fetched here because setDocLevelProp consults these capabilities to skip
				// features the printer does not list.
				PrintCapabilites = printQueue.GetPrintCapabilities();	// プリンタに装備されている機能を取得

				// プリンタキューを指定し、プリンティングシステムにスプールファイル作成を要求（XPSドキュメントライター取得）
				XpsDocWriter = PrintQueue.CreateXpsDocumentWriter( printQueue );

				//印刷
				fixedDocPrint();
			}
			catch( Exception ex )
			{
				// Logs the error and sets XpsLogOut.fOutErr. fResultCode keeps whatever the
				// failing step set, so Main returns its negation.
				XpsLogOut.outErrorMessage( ex );
			}
			finally
			{
				if( xpsDoc != null )
				{
					// 開いているXPSドキュメントを閉じる
					xpsDoc.Close();
				}
				
				// Closing the form ends Application.Run; the write done through the background
				// worker's completion handler has already happened by this point.
				Enabled = true;	// Mono ignores Close() on a disabled form
				Close();
			}
		}
		/// <summary>
		/// Reads the printer, input file and spool name from args[1] to args[3], then up to two
		/// switches, then checks for the WPF reference assemblies. Switches are parsed before the
		/// START message so that /d turns on file logging in time for it. With fewer than four
		/// arguments the job stops at code 1101 before any switch is seen, so nothing is logged to
		/// the file.
		/// </summary>
		private void getCmdArg()
		{
		    /* コマンドライン引数を取得する */
			XpsLogOut.fResultCode = 1100;
		    if( args.Length < 4 )
			{
				XpsLogOut.fResultCode++;
		        throw new Exception( "起動引数が足りません。" );
			}

			XpsPrinterName = arguments[1];      // プリンタ名
		    XpsDocumentPath = arguments[2];     // 印刷対象のファイル名
		    XpsDocumentName = arguments[3];     // スプール名

		    if( args.Length >= 5 )
			{
				checkOption( arguments[4] );
				// A second switch is read only when exactly six arguments are given; on longer
				// command lines only args[4] is checked.
				if( args.Length == 6 )
				{
					checkOption( arguments[5] );
				}
			}
			XpsLogOut.outMessage( "XpsPrint START" );
		    if( args.Length == 4 )
			{
			    XpsLogOut.outMessage( "Parameter EXEName:[" + args[0] + "],Printer:[" + args[1] + "],InputFile:[" 
				                    + args[2] + "],SpoolName:[" + args[3] + "]" );
			}
			else if( args.Length == 5 )
			{
			    XpsLogOut.outMessage( "Parameter EXEName:[" + args[0] + "],Printer:[" + args[1] + "],InputFile:[" 
				                    + args[2] + "],SpoolName:[" + args[3] + "],Option1:[" + args[4] + "]" );
			}
			else
			{
			    XpsLogOut.outMessage( "Parameter EXEName:[" + args[0] + "],Printer:[" + args[1] + "],InputFile:[" 
				                    + args[2] + "],SpoolName:[" + args[3] + "],Option1:[" + args[4] + "],Option2:[" + args[5] + "]" );
			}
		    try
		    {
				CheckNETFramework();            //2010/12/01

			}
			catch( Exception )
			{
				// Any exception from the assembly check, not only a missing file, is replaced by
				// this message and code 1300.
				XpsLogOut.fResultCode = 1300;
				throw new Exception( ".NET Framework 3.0がインストールされていない可能性があります。.NET Framework 3.0のインストールを行ってください。" );
			}
		}
		/// <summary>
		/// Accepts only two-character switches that start with / or -. m or M turns on message
		/// boxes and raises the code to 1202, and d or D turns on file logging and leaves 1200.
		/// Anything else, such as /x or -mm, throws with code 1200.
		/// </summary>
		private void checkOption( String arg )
		{
			XpsLogOut.fResultCode = 1200;
			if( arg.Length == 2 )
			{
				if( ( arg[0] == '/' ) || ( arg[0] == '-' ) )
				{
					if( ( arg[1] == 'm' ) || ( arg[1] == 'M' ) )
					{
						XpsLogOut.fResultCode = XpsLogOut.fResultCode + 2;
						XpsLogOut.OutMsg = true;
						return;
					}
					else if( ( arg[1] == 'd' ) || ( arg[1] == 'D' ) )
					{
						XpsLogOut.OutDebug = true;
						return;
					}
				}
			}
			throw new Exception( "起動引数が不正です。[" + arg + "]" );
		}
		/// <summary>
		/// Prepares the default ticket and the per-page handler, fixes the spool name, then runs
		/// the actual Write through the background worker's completion handler.
		/// </summary>
		private void fixedDocPrint()	//印刷処理
		{

	    	XpsLogOut.fResultCode = 2000;
	
		    // PrintTicket を用い、デフォルトの印刷設定を作成
		    DocDefaultPrintTicket = new PrintTicket();
		    // The document ticket asks for text quality, while the page tickets built in
		    // WritingPrintTicketRequired ask for photographic quality.
		    DocDefaultPrintTicket.OutputQuality = OutputQuality.Text;
	
		    // PrintTicketの変更を要求された場合のイベントハンドラを生成
		    XpsDocWriter.WritingPrintTicketRequired += 
		       new WritingPrintTicketRequiredEventHandler( WritingPrintTicketRequired );
	
		    try
		    {
				// CheckSpoolName cleans the name in place. If it throws, the catch logs the
				// exception and falls back to the default name.
				CheckSpoolName();
		        FixDocSeq.Name = XpsDocumentName;   // スプール名を設定
		    }
		    catch( Exception ex1 )
		    {
				XpsLogOut.outMessage( ex1 );
		        FixDocSeq.Name = DefDocumentName;   // スプール名を設定
			}

//2010/07/08	2.3.0	backgroundWorker address etc
			backgroundWorker1.RunWorkerCompleted += 
		       new RunWorkerCompletedEventHandler( backgroundWorker1_RunWorkerCompleted );
		    // The handler is called here rather than posted by RunWorkerAsync, so Write runs before
		    // Form1_Shown closes the document and the form, and its errors reach that catch.
		    backgroundWorker1_RunWorkerCompleted( backgroundWorker1, null );

		}

//2010/07/08		backgroundWorker1_RunWorkerCompleted 2.3.0
		private void backgroundWorker1_RunWorkerCompleted( object sender,
                                RunWorkerCompletedEventArgs e)
		{
	    	// e may be null because fixedDocPrint passes null, so e is not read here. Write runs
	    	// synchronously and raises WritingPrintTicketRequired for each page while it runs.
	    	XpsLogOut.fResultCode = 2100;

		    // PrintTicket を用い、デフォルトの印刷設定を作成
			if( AlPageProp.Count != 0 )
			{
				// setDocLevelProp reads the HtPageProp field, so the field is pointed at the first
				// page's table before the call.
				HtPageProp = (Hashtable)AlPageProp[0];
		    	setDocLevelProp( HtPageProp, DocDefaultPrintTicket );
			}

		    XpsDocWriter.Write( FixDocSeq, DocDefaultPrintTicket ); // 印刷実行
		}
		
		/// <summary>
		/// Handles only page-level requests and leaves document and sequence levels alone. Each
		/// page gets a fresh ticket with orientation and media size from AlPageProp[Icnt], so with
		/// three tables pages 0, 1 and 2 use tables 0, 1 and 2. With no tables the writer's ticket
		/// is left as is, but Icnt still advances.
		/// </summary>
		void WritingPrintTicketRequired( object sender, WritingPrintTicketRequiredEventArgs e )
		{
	    	XpsLogOut.fResultCode = 3000;

			if( e.CurrentPrintTicketLevel == PrintTicketLevel.FixedPagePrintTicket )
			{
				PrintTicket pty = new PrintTicket();
				pty.OutputQuality = OutputQuality.Photographic;

				if( AlPageProp.Count != 0 )
				{
					// Needs one table per written page: when a fifth page arrives and there are
					// only four tables, AlPageProp[4] throws ArgumentOutOfRangeException.
					HtPageProp = (Hashtable)AlPageProp[Icnt];
	    			setPageLevelProp( HtPageProp, pty, Icnt );
					e.CurrentPrintTicket = pty;
				}
				Icnt++;
			}
		}

//2010/07/06	PrintTicket setDocLevelProp change XpsDocWriter -> DocDefaultPrintTicket
		private void setDocLevelProp( Hashtable htProp, PrintTicket prTicket )
		{
			XpsLogOut.fResultCode = 3100;
			// Orientation is always set, and it comes first because getPageDuplexing uses the
			// orientation stored on this same XpsPrinterData. Every other feature is set only when
			// the printer lists it, and scaling only when a range is reported. Values come from
			// the HtPageProp field, and a missing key gives null, which makes int.Parse throw.
			XpsPrinterData xpsPrinterData = new XpsPrinterData();
	
			prTicket.PageOrientation
			    = xpsPrinterData.getPageOrientation( (string)HtPageProp["Direction"] );
			if( PrintCapabilites.DuplexingCapability.Count != 0 )
			{
				prTicket.Duplexing
				    = xpsPrinterData.getPageDuplexing( (string)HtPageProp["DupMode"] );
			}
			
			if( PrintCapabilites.PageScalingFactorRange != null )
			{
				prTicket.PageScalingFactor
		    		= xpsPrinterData.getPageScalingFactor( (string)HtPageProp["Mini"], (string)HtPageProp["Size"] );
			}

			if( PrintCapabilites.InputBinCapability.Count != 0 )
			{
				prTicket.InputBin
				    = xpsPrinterData.getInputBin( (string)HtPageProp["Tray"] );
			}
			
			if( PrintCapabilites.PageResolutionCapability.Count != 0 )
			{
				prTicket.PageResolution
				    = new PageResolution( xpsPrinterData.getPageResolution( (string)HtPageProp["Resolution"] ) );
			}
			
			if( PrintCapabilites.StaplingCapability.Count != 0 )
			{
				prTicket.Stapling
				    = xpsPrinterData.getPageStaple( (string)HtPageProp["Staple"] );
			}
		}

		private void setPageLevelProp( Hashtable htProp, PrintTicket prTicket, int iPage )
		{
			XpsLogOut.fResultCode = 3200;
			// Sets only orientation and media size, both read from the HtPageProp field that the
			// caller points at the page's table. For example, Size 7 gives NorthAmericaLetter, and
			// a Size of 9 or more falls back to A4.
			XpsPrinterData xpsPrinterData = new XpsPrinterData();
	
			prTicket.PageOrientation
			    = xpsPrinterData.getPageOrientation( (string)HtPageProp["Direction"] );
			prTicket.PageMediaSize
			    = new PageMediaSize( xpsPrinterData.getPageMediaSize( (string)HtPageProp["Size"] ) );
		}

		private void getSvfProp( string packagePath )	// 印刷プロパティの取得
		{
	    	// Walks every part of the package by file name. Each part whose name starts with
	    	// webclientpage, in any case, becomes one attribute table appended to AlPageProp. A
	    	// part named core.xml supplies a title for the spool name.
	    	XpsLogOut.fResultCode = 4000;

			using( Package package
			          = Package.Open( packagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
			{
				PackagePartCollection currentPartsInPackage = package.GetParts();
				AlPageProp = new System.Collections.ArrayList();

				foreach( PackagePart singlePart in currentPartsInPackage )
				{
					string fullUri = singlePart.Uri.ToString();
					string fileUri = Path.GetFileName( fullUri );
					if( fileUri.ToLower().StartsWith( "webclientpage" ) )
					{
						System.IO.Stream stream = singlePart.GetStream();
						XmlDocument xml = new XmlDocument();
						xml.Load( stream );
						XmlNode node = xml.DocumentElement;
						// Each part gets a fresh table, filled through the field. The field is
						// cleared afterwards so that later writes cannot land in a table already
						// stored.
						HtPageProp = new Hashtable();
						getSvfPropTree( node );
						AlPageProp.Add( HtPageProp );
						NoCntPage++;
						HtPageProp = null;
						stream.Close();
						stream = null;
					}
					else if( fileUri.ToLower().Equals( "core.xml" ) )
					{
						System.IO.Stream stream = singlePart.GetStream();
						XmlDocument xml = new XmlDocument();
						xml.Load( stream );
						XmlNode node = xml.DocumentElement;
						String strTitle = getCoreTree( node );
						XpsLogOut.outMessage( "Title:" + strTitle );
					    // Precedence is a non-empty command-line name, then the title, then the
					    // default. XpsDocumentName must already be set here, because Equals on a
					    // null reference throws.
					    if( !XpsDocumentName.Equals( string.Empty ) )
						{
							XpsLogOut.outMessage( "SpoolName = [" + XpsDocumentName + "]" );
						}
					    else if( !strTitle.Equals( string.Empty ) )
					    {
						    XpsLogOut.outMessage( "SpoolName = [Title]" );
					   		XpsDocumentName = strTitle;
					    }
						else
						{
						    XpsLogOut.outMessage( "SpoolName = [Default]" );
					   		XpsDocumentName = DefDocumentName;
						}
						stream.Close();
						stream = null;
					}
				}
			}
		}

		/// <summary>
		/// Depth-first walk that merges attributes from the element and all its descendants into
		/// one flat table. A later attribute with the same name overwrites an earlier one; for Page
		/// Size=2 containing Item Size=4, the table ends with Size 4. nodeName ends as the name of
		/// the last node visited, which can be #text.
		/// </summary>
		private void getSvfPropTree( XmlNode node )
		{
	    	XpsLogOut.fResultCode = 4100;

		    if( node != null )
		    {
		        getSvfPropData( node );
		    }

		    //ノードに子ノードが存在する場合
		    if( node.HasChildNodes )
		    {
		        //最初の子ノードに移動
		        node = node.FirstChild;
		        //子ノードが存在する限り繰り返す
		        while( node != null )
		        {
		            getSvfPropTree( node );
		            //次の兄弟ノードに移動
		            node = node.NextSibling;
		        }
		    }
		}

		private void getSvfPropData( XmlNode node )
		{
	    	XpsLogOut.fResultCode = 4200;

		    // Set for every node type, including text and comments, but attributes are read only
		    // from elements.
		    HtPageProp["nodeName"] = node.Name; //ノード名

		    if( XmlNodeType.Element == node.NodeType )
		    {   //属性の取得
		        XmlNamedNodeMap attrs = node.Attributes;
		        foreach (XmlNode attr in attrs)
		        {   //属性名, 属性値
					HtPageProp[attr.Name] = attr.Value;
		        }
		    }
		}

		/// <summary>
		/// Looks for dc:title only at the root and among its direct children, and returns the first
		/// non-empty one. Grandchildren are not searched, and an empty result means no title was
		/// found.
		/// </summary>
		private string getCoreTree( XmlNode node )
		{
	    	XpsLogOut.fResultCode = 4300;
			string strTitle = string.Empty;

		    if( node != null )
		    {
		        strTitle = getSvfTitle( node );
				if( !strTitle.Equals( string.Empty ) )
				{
					return strTitle;
				}
		    }

		    //ノードに子ノードが存在する場合
		    if( node.HasChildNodes )
		    {
		        //最初の子ノードに移動
		        node = node.FirstChild;
		        //子ノードが存在する限り繰り返す
		        while( node != null )
		        {
			        strTitle = getSvfTitle( node );
					if( !strTitle.Equals( string.Empty ) )
					{
						return strTitle;
					}
		            //次の兄弟ノードに移動
		            node = node.NextSibling;
		        }
		    }
			return strTitle;
		}

		private string getSvfTitle( XmlNode node )
		{
	    	XpsLogOut.fResultCode = 5000;
			string strTitle = string.Empty;
		    if( XmlNodeType.Element == node.NodeType )
		    {   //属性の取得
				// Compares the qualified name, so the element must use the dc prefix; the same
				// element under another prefix is not matched.
				if( node.Name.ToLower().Equals( "dc:title" ) )
				{
					strTitle = node.InnerText;
				}
		    }
			return strTitle;
		}

		
		/// <summary>
		/// Starts from the queue's default ticket and turns on collation, long-edge duplex and
		/// dual-left stapling only where the capabilities list them. With a null queue it uses the
		/// first queue the local print server enumerates, and it returns null when there is none.
		/// </summary>
		PrintTicket GetPrintTicketFromPrinter(PrintQueue printQueue)
		{
			PrintQueue queue = null;
			if (printQueue == null)
			{
				LocalPrintServer server = new LocalPrintServer();
				PrintQueueCollection queuesOnLocalServer = server.GetPrintQueues();
				System.Collections.IEnumerator enumerator = queuesOnLocalServer.GetEnumerator();
				if (enumerator.MoveNext())
				{
					queue = (PrintQueue) enumerator.Current;
				}
				else
				{
					return null;
				}
			}
			else
			{
				queue = printQueue;
			}
			PrintTicket ticket = queue.DefaultPrintTicket;
			PrintCapabilities printCapabilities = queue.GetPrintCapabilities();
			if (printCapabilities.CollationCapability.Contains(Collation.Collated))
			{
				ticket.Collation = Collation.Collated;
			}
			if (printCapabilities.DuplexingCapability.Contains(Duplexing.TwoSidedLongEdge))
			{
				ticket.Duplexing = Duplexing.TwoSidedLongEdge;
			}
			if (printCapabilities.StaplingCapability.Contains(Stapling.StapleDualLeft))
			{
				ticket.Stapling = Stapling.StapleDualLeft;
			}
			return ticket;
		}
/* デフォルトプリンタ切り替え処理 */
		private bool SetDefaultPrinter( string printerName )
		{
			// Queries WMI Win32_Printer and invokes SetDefaultPrinter on the first printer whose
			// name matches exactly, case included. It returns false when no name matches, and
			// throws when WMI returns a nonzero value.
			bool result = false;
            ManagementObjectSearcher msSearcher = new ManagementObjectSearcher( "Select * from Win32_Printer" );
            ManagementObjectCollection msCollection = msSearcher.Get( );
            foreach( ManagementObject obj in msCollection )
            {
                string name = ( string )obj[ "Name" ];
                if( name == printerName )
                {
                    ManagementBaseObject obj2 = obj.InvokeMethod( "SetDefaultPrinter", null, null );
                    uint num = ( uint )obj2[ "returnValue" ];
                    if( num != 0 )
                    {
                        throw new Exception( "デフォルトプリンタの設定に失敗しました。" );
                    }
                    result = true;
                    break;
                }
            }

			return result;
		}

        public static PrintTicket ModifyPrintTicket(PrintTicket ticket, string featureName, string newValue)
        {
        	if (ticket == null)
			{
				throw new ArgumentNullException("ticket");
			}
			
			// Round-trips the ticket through XML: the first psf:Option under the psf:Feature whose
			// name equals featureName gets its name attribute replaced. When that feature is
			// absent, an unchanged copy comes back. The psf prefix in the query resolves only
			// through the root element's own prefix, registered below.
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(ticket.GetXmlStream());
			XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);//これがないとSelectSingleNodeでエラーが発生します
			namespaceManager.AddNamespace(xmlDocument.DocumentElement.Prefix, xmlDocument.DocumentElement.NamespaceURI);
			
			//eg.	//psf:Feature[@name='psk:JobDuplexAllDocumentsContiguously']/psf:Option/@name
			//eg.	PageOrientationのLandscapeを選択したい場合は以下の設定
			// ModifyPrintTicket(myPrintTicket, "psk:PageOrientation", "psk:Landscape");

			string query = string.Format("//psf:Feature[@name='{0}']/psf:Option", featureName);
			XmlNode node = xmlDocument.SelectSingleNode(query, namespaceManager);
			if (node != null)
			{
				node.Attributes["name"].Value = newValue;
			}

			MemoryStream stream = new MemoryStream();
			xmlDocument.Save(stream);
			// Rewound so that the PrintTicket constructor reads the saved XML from the start.
			stream.Position = 0;
	
			return new PrintTicket( stream );
        }
        private void CheckSpoolName()
        {
		    // Keeps ASCII letters and digits and the hiragana, katakana and CJK ideograph ranges,
		    // and deletes everything else, spaces included. For example, Report-01 (A) becomes
		    // Report01A.
		    XpsDocumentName = Regex.Replace( XpsDocumentName, @"[^0-9a-zA-Z\u3040-\u309F\u30A0-\u30FF\u4E00-\u9FFF]", "", RegexOptions.Singleline );

		    if( XpsDocumentName.Equals( string.Empty ) )
		    {
		   		XpsDocumentName = DefDocumentName;
		    }
		    XpsLogOut.outMessage( "SpoolName:[" + XpsDocumentName + "]" );
        }

		
		/// <summary>
		/// Loads each listed assembly from the v3.0 reference folder under ProgramFiles. A missing
		/// or unloadable file makes LoadFrom throw, which getCmdArg turns into code 1300.
		/// </summary>
		private void CheckNETFramework()            //2010/12/01
		{
			//5.ディレクトリの取得(ProgramFiles)
			String sPFDir = System.Environment.GetEnvironmentVariable("ProgramFiles");
			String sPFDirV30 = sPFDir + @"\Reference Assemblies\Microsoft\Framework\v3.0\";

			CheckDll( sPFDirV30, "PresentationBuildTasks.dll" );
			CheckDll( sPFDirV30, "PresentationCore.dll" );
			CheckDll( sPFDirV30, "PresentationFramework.dll" );
			CheckDll( sPFDirV30, "PresentationFramework.Classic.dll" );
			CheckDll( sPFDirV30, "PresentationFramework.Luna.dll" );
			CheckDll( sPFDirV30, "PresentationFramework.Royale.dll" );
			CheckDll( sPFDirV30, "ReachFramework.dll" );
		}
		
		private void CheckDll( String sDirPath, String sDll )//2010/12/01
		{
			// アセンブリを LoadFrom で読み取る。
			System.Reflection.Assembly a = System.Reflection.Assembly.LoadFrom( sDirPath + sDll );
			// バージョンを取得する。
			System.Version ver = a.GetName().Version;
		}
		

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a disabled, minimized, fully transparent form with no taskbar entry and no icon.
		/// Its only wired event is Shown, which starts the print job.
		/// </summary>
		private void InitializeComponent()
		{
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// FormXpsPrint
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(236, 21);
			this.Enabled = false;
			this.Name = "FormXpsPrint";
			this.Opacity = 0;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "SvfXpsPrint";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Shown += new System.EventHandler(this.Form1_Shown);
			this.ResumeLayout(false);

		}
	}
}
