using System;
using System.Windows.Forms;

namespace XpsPrint
{
    /// <summary>
    /// XPSバインダーに含まれるCore_Propertiesから取得した情報を
    /// プリンターに印刷指示するためのプログラムです。
    ///	<param name="[args0" />		実行ファイル名</param>
    ///	<param name="args1" />		プリンター名。規定のプリンターから変更しないでください</param>
    ///	<param name="args2" />		XPSバインダ名(フルパス指定)</param>
    ///	<param name="args3" />		プリンタのスプール名</param>
    /// 使用方法：
    /// > SvfXpsPrint.exe [Args0：実行ファイル名] [Args1:プリンター名][Args2:Input File][Args3:Spool Name]
    /// 
    /// </summary>
	static class Program
	{
		[STAThread]
		static int Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			FormXpsPrint fm1 = new FormXpsPrint();
			// GetCommandLineArgs includes the executable path as element 0, which getCmdArg relies
			// on.
			fm1.arguments = Environment.GetCommandLineArgs();
			try
			{
				Application.Run( fm1 );
			}
			catch( Exception ex )
			{
				XpsLogOut.outErrorMessage( ex ); //エラー発生
			}
			int ret = 0;
			if( XpsLogOut.fOutErr )
			{
				// A failure exits with the negated stage code, e.g. an invalid printer gives
				// -1001; success exits with 0.
				ret = -XpsLogOut.fResultCode;
			}
			XpsLogOut.outMessage( "XpsPrint END" );
			return ret;
		}
	}
}
