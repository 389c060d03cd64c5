/*
 * Translates the numeric strings in a page property table into System.Printing values. Every
 * method first sets its own XpsLogOut.fResultCode and then parses its argument with int.Parse, so
 * a null or non-numeric value throws. For example, a bad Tray value reports 6300, giving exit code
 * -6300. Most out-of-range codes fall back to a default, but a negative index into either array
 * throws. getPageDuplexing depends on the orientation stored by an earlier getPageOrientation call
 * on the same instance.
 */
using System;
using System.IO.Packaging;
using System.Printing;

namespace XpsPrint
{
	internal class XpsPrinterData
	{

		/// <summary>
		/// Indexed by the Direction code: 0 is Portrait and 1 is Landscape.
		/// </summary>
		PageOrientation[] PageDirection
				= { PageOrientation.Portrait, PageOrientation.Landscape };
		Duplexing[] PageDuplexing
				= { Duplexing.OneSided, Duplexing.TwoSidedLongEdge, Duplexing.TwoSidedShortEdge, Duplexing.Unknown };
		/// <summary>
		/// Indexed by the Size code from 0 to 8, and index 2 (ISOA4) is the fallback.
		/// </summary>
		PageMediaSizeName[] PrintMdSize
				= { PageMediaSizeName.JapanHagakiPostcard, PageMediaSizeName.ISOA5,
					PageMediaSizeName.ISOA4, PageMediaSizeName.ISOA3,
					PageMediaSizeName.JISB5, PageMediaSizeName.JISB4,
					PageMediaSizeName.ISOA3, PageMediaSizeName.NorthAmericaLetter,
					PageMediaSizeName.NorthAmericaLegal };

		/// <summary>
		/// Last orientation returned by getPageOrientation. Before any call it is not Landscape, so
		/// duplex codes are translated as for portrait.
		/// </summary>
		PageOrientation direction;

		public PageOrientation getPageOrientation( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6000;
            int iPageDirection = int.Parse(keyVal);
            // Codes at or above the array length fall back to Portrait. A negative code passes
            // this check, and the array access then throws.
            if( iPageDirection < PageDirection.Length )
            {
                direction = PageDirection[iPageDirection];
            }
            else
            {
                direction = PageDirection[0];
            }
			return direction;
		}

		public Duplexing getPageDuplexing( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6100;
            int iPageDuplexing = int.Parse( keyVal );

			// Codes are translated relative to orientation: code 1 gives TwoSidedLongEdge for
			// landscape but TwoSidedShortEdge otherwise, and codes 2 and 3 give the reverse. Code
			// 0 and unknown codes give OneSided.
			switch( iPageDuplexing )
			{
			    case 0:		// None
			        return Duplexing.OneSided;
			    case 1:      // Long
					if( direction == PageOrientation.Landscape )
					{
				        return Duplexing.TwoSidedLongEdge;
					}
					else
					{
						return Duplexing.TwoSidedShortEdge;
					}
			    case 2:		// Short1
			    case 3:     // Short2
					if( direction == PageOrientation.Landscape )
					{
				        return Duplexing.TwoSidedShortEdge;
					}
					else
					{
						return Duplexing.TwoSidedLongEdge;
					}
			    default:		// None
			        return Duplexing.OneSided;
			}
		}

		public PageMediaSizeName getPageMediaSize( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6200;
            int iPagePrtMdSize = int.Parse( keyVal );

            if( iPagePrtMdSize < PrintMdSize.Length )
            {
        	    return PrintMdSize[iPagePrtMdSize];
            }
            else
            {
        	    return PrintMdSize[2]; // デフォルトはA4
            }
		}

		public InputBin getInputBin( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6300;
            int iPageInputBin = int.Parse( keyVal );

			// Codes 0 to 4 select the bins below, and any other code falls back to AutoSelect, the
			// same as 0.
			switch( iPageInputBin )
			{
			    case 0:		// 用紙自動選択
			        return InputBin.AutoSelect;
			    case 1:		// オートフィーダ
			        return InputBin.AutoSheetFeeder;
			    case 2:		// カセット
			        return InputBin.Cassette;
			    case 3:		// 手差しトレイ
			        return InputBin.Manual;
			    case 4:		// 給紙トレイ
			        return InputBin.Tractor;
			    default:	// 用紙自動選択
			        return InputBin.AutoSelect;
			}
		}

		public int getPageScalingFactor( String keyMiniVal, String keySizeVal )
		{
	    	XpsLogOut.fResultCode = 6400;
			int iConKeySizeVal;
			iConKeySizeVal = int.Parse( keySizeVal );
            int iScalingMode = int.Parse( keyMiniVal );
			
			// Returns a percentage chosen by the Mini code alone: 3 gives 70, 4 gives 81, 5 gives
			// 50, and anything else gives 100. The Size string is still parsed, so a non-numeric
			// size throws here.
			switch ( iScalingMode )
			{
			    case 0:     // Noscale
			        return 100;
			    case 1:     // shrink
			        return 100;
			    case 2:     // expand
			        return 100;
			    case 3:     // tiling(2x2)
			        return 70;
			    case 4 :    // tiling(3x3)
			        return 81;
			    case 5:     // combine(2x2)
			        return 50;
			    default:
			        return 100;
			}
		}

		public PageQualitativeResolution getPageResolution( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6500;
            int iPageResolution = int.Parse( keyVal );
			
			// Only the exact values 300, 600 and 1200 map to Draft, Normal and High, so 400 or 720
			// get Default.
			switch( iPageResolution )
			{
			    case 300:	//300dpi
			        return PageQualitativeResolution.Draft;
			    case 600:	//600dpi
			        return PageQualitativeResolution.Normal;
			    case 1200:	//1200dpi
			        return PageQualitativeResolution.High;
			    default:
			        return PageQualitativeResolution.Default;
			}
		}

		public Stapling getPageStaple( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6600;
            int iPageStaple = int.Parse( keyVal );

			// Only code 1 staples, at the top left; every other code gives None.
			switch( iPageStaple )
			{
			    case 1:
			        return Stapling.StapleTopLeft;
			    default:
			        return Stapling.None;
			}
		}
		
		public int getCopyCount( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6700;
            // Returns the parsed number as is, including zero or negative values.
            int iCopyCount = int.Parse( keyVal );
			return iCopyCount;
		}
		
		public OutputColor getOutputColor( string keyVal )
		{
	    	XpsLogOut.fResultCode = 6800;
            int iOutputColor = int.Parse( keyVal );
			
			// Unlisted codes return OutputColor.Unknown instead of falling back to a color.
			switch( iOutputColor )
			{
			    case 0:
			        return OutputColor.Color;
			    case 1:
			        return OutputColor.Grayscale;
			    case 2:
			        return OutputColor.Monochrome;
			    default:
			        return OutputColor.Unknown;
			}
		}
	}
}
