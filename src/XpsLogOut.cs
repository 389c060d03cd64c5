/*
 * Static status and logging holder shared by the whole program. fResultCode is a progress number
 * that callers overwrite as they go, and outErrorMessage always sets fOutErr, which Program.Main
 * turns into a negated exit code. Output depends on two switches: OutMsg shows errors in a message
 * box, and OutDebug appends error and info records to one log file in the temp folder, which is
 * opened and closed on each call.
 */
using System;
using System.IO;
using System.Text;


namespace XpsPrint
{
	/// <summary>
	/// Xps印刷用ログ出力クラス
	/// </summary>
	internal class XpsLogOut
	{
        //パブリック変数
		private static bool fOutDebug = false;
		private static bool fOutMsg = false;
		public static bool fOutErr = false;
		/// <summary>
		/// Written by nearly every method before it does its work, so after a failure it names the
		/// last step entered. Error records print it with a leading minus sign.
		/// </summary>
		public static int fResultCode = 0;
		

		//パブリックプロパティ

        public static bool OutDebug
        {
            set
            {
				fOutDebug = value;
            }
			get
			{
				return fOutDebug;
			}
        }

        public static bool OutMsg
        {
            set
            {
				fOutMsg = value;
            }
			get
			{
				return fOutMsg;
			}
        }

        public static int ResultCode
        {
            set
            {
				fResultCode = value;
            }
			get
			{
				return fResultCode;
			}
        }

        /// <summary>
        /// Sets the error flag even when both outputs are off, so a silent run still returns a
        /// negative exit code.
        /// </summary>
        public static void outErrorMessage( Exception e )
        {
			fOutErr = true;
			if( fOutMsg )
			{
				System.Windows.Forms.MessageBox.Show( e.Message, "SvfXpsPrint"
														, System.Windows.Forms.MessageBoxButtons.OK
														, System.Windows.Forms.MessageBoxIcon.Warning );
			}
			if( fOutDebug )
			{
				writeErrMsg( e );
			}
        }

        public static void outErrorMessage( string message )
        {
			fOutErr = true;
			if( fOutMsg )
			{
				System.Windows.Forms.MessageBox.Show( message, "SvfXpsPrint"
														, System.Windows.Forms.MessageBoxButtons.OK
														, System.Windows.Forms.MessageBoxIcon.Warning );
			}
			if( fOutDebug )
			{
				writeErrMsg( message );
			}
        }

		/// <summary>
		/// Info lines are written only in debug mode, so without /d nothing reaches the file.
		/// </summary>
		public static void outMessage( string message )
		{
			if( fOutDebug )
			{
				writeMsg( message );
			}
		}

		public static void outMessage( Exception ex )
		{
			if( fOutDebug )
			{
				writeMsg( ex.ToString() );
			}
		}

		private static void writeErrMsg( Exception ex )
		{
			String SysTemp = System.IO.Path.GetTempPath();
			// Appends, since the second argument is true, in Shift_JIS, to the same file that
			// receives every other record. Each error record is two lines: the timestamp with
			// ResultCode=-N, then the error text.
			StreamWriter sw = new StreamWriter( SysTemp + "\\SvfXpsPrint_Err.log", true, System.Text.Encoding.GetEncoding( "Shift_JIS" ) );
			StringBuilder sbErrMsg = new StringBuilder();
			sbErrMsg.Append( System.DateTime.Now.ToString() );
			sbErrMsg.Append( "," );
			sbErrMsg.Append( "ResultCode=-" + fResultCode );
			sw.WriteLine( sbErrMsg.ToString() );
			sw.WriteLine( ex.ToString() );
			sw.Close();
			sw = null;
			sbErrMsg = null;
		}

		private static void writeErrMsg( String errmessage )
		{
			String SysTemp = System.IO.Path.GetTempPath();
			StreamWriter sw = new StreamWriter( SysTemp + "\\SvfXpsPrint_Err.log", true, System.Text.Encoding.GetEncoding( "Shift_JIS" ) );
			StringBuilder sbErrMsg = new StringBuilder();
			sbErrMsg.Append( System.DateTime.Now.ToString() );
			sbErrMsg.Append( "," );
			sbErrMsg.Append( "ResultCode=-" + fResultCode );
			sw.WriteLine( sbErrMsg.ToString() );
			sw.WriteLine( errmessage );
			sw.Close();
			sw = null;
			sbErrMsg = null;
		}

		private static void writeMsg( String message )
		{
			String SysTemp = System.IO.Path.GetTempPath();
			// Each info record is a single line: timestamp, comma, INFO: and the message.
			StreamWriter sw = new StreamWriter( SysTemp + "\\SvfXpsPrint_Err.log", true, System.Text.Encoding.GetEncoding( "Shift_JIS" ) );
			StringBuilder sbErrMsg = new StringBuilder();
			sbErrMsg.Append( System.DateTime.Now.ToString() );
			sbErrMsg.Append( "," );
			sbErrMsg.Append( "INFO: " );
			sbErrMsg.Append( message );
			sw.WriteLine( sbErrMsg.ToString() );
			sw.Close();
			sw = null;
			sbErrMsg = null;
		}

		private static void writeMsg( Exception ex )
		{
			String SysTemp = System.IO.Path.GetTempPath();
			StreamWriter sw = new StreamWriter( SysTemp + "\\SvfXpsPrint_Err.log", true, System.Text.Encoding.GetEncoding( "Shift_JIS" ) );
			StringBuilder sbErrMsg = new StringBuilder();
			sbErrMsg.Append( System.DateTime.Now.ToString() );
			sbErrMsg.Append( "," );
			sbErrMsg.Append( "INFO: " );
			sbErrMsg.Append( ex.ToString() );
			sw.WriteLine( sbErrMsg.ToString() );
			sw.Close();
			sw = null;
			sbErrMsg = null;
		}
	}
}
