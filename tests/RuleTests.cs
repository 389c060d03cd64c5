/*
 * Unit tests that call the program's rules directly: XpsPrinterData turns setting codes into
 * System.Printing values, and FormXpsPrint.ModifyPrintTicket changes one feature of a ticket; both
 * are exercised against the stub PrintTicket.
 */
using System;
using System.Printing;
using Xunit;

namespace XpsPrint.Tests
{
	public class XpsPrinterDataTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test starts from a fresh
		/// XpsPrinterData.
		/// </summary>
		readonly XpsPrinterData data = new XpsPrinterData();

		[Fact]
		public void OrientationFallsBackToPortraitAndDecidesTheDuplexEdge()
		{
			// getPageDuplexing depends on the orientation last set on the same instance: after
			// code 7 falls back to Portrait, duplex 1 gives the short edge and 3 the long edge.
			Assert.Equal( PageOrientation.Portrait, data.getPageOrientation( "7" ) );
			Assert.Equal( Duplexing.TwoSidedShortEdge, data.getPageDuplexing( "1" ) );
			Assert.Equal( Duplexing.TwoSidedLongEdge, data.getPageDuplexing( "3" ) );

			// After code 1 gives Landscape the edges swap: duplex 1 gives the long edge, 2 the
			// short edge, and 0 or 4 one-sided.
			Assert.Equal( PageOrientation.Landscape, data.getPageOrientation( "1" ) );
			Assert.Equal( Duplexing.TwoSidedLongEdge, data.getPageDuplexing( "1" ) );
			Assert.Equal( Duplexing.TwoSidedShortEdge, data.getPageDuplexing( "2" ) );
			Assert.Equal( Duplexing.OneSided, data.getPageDuplexing( "0" ) );
			Assert.Equal( Duplexing.OneSided, data.getPageDuplexing( "4" ) );
		}

		[Fact]
		public void MediaSizeIsLookedUpByCodeWithA4AsFallback()
		{
			Assert.Equal( PageMediaSizeName.JapanHagakiPostcard, data.getPageMediaSize( "0" ) );
			Assert.Equal( PageMediaSizeName.ISOA3, data.getPageMediaSize( "6" ) );
			Assert.Equal( PageMediaSizeName.NorthAmericaLegal, data.getPageMediaSize( "8" ) );
			// Code 9 matches no size and falls back to A4.
			Assert.Equal( PageMediaSizeName.ISOA4, data.getPageMediaSize( "9" ) );
		}

		[Fact]
		public void TrayScalingResolutionAndStapleMapTheirCodes()
		{
			Assert.Equal( InputBin.Manual, data.getInputBin( "3" ) );
			Assert.Equal( InputBin.Tractor, data.getInputBin( "4" ) );
			Assert.Equal( InputBin.AutoSelect, data.getInputBin( "5" ) );

			// The factor depends on both codes: with a second code of 2, first codes 3, 4, 5 and 1
			// give 70, 81, 50 and 100.
			Assert.Equal( 70, data.getPageScalingFactor( "3", "2" ) );
			Assert.Equal( 81, data.getPageScalingFactor( "4", "2" ) );
			Assert.Equal( 50, data.getPageScalingFactor( "5", "2" ) );
			Assert.Equal( 100, data.getPageScalingFactor( "1", "2" ) );
			// An empty second code is parsed as a number and throws FormatException instead of
			// falling back.
			Assert.Throws<FormatException>( () => data.getPageScalingFactor( "3", "" ) );

			Assert.Equal( PageQualitativeResolution.Draft, data.getPageResolution( "300" ) );
			Assert.Equal( PageQualitativeResolution.High, data.getPageResolution( "1200" ) );
			// 720 dpi matches no entry and gives Default.
			Assert.Equal( PageQualitativeResolution.Default, data.getPageResolution( "720" ) );

			Assert.Equal( Stapling.StapleTopLeft, data.getPageStaple( "1" ) );
			Assert.Equal( Stapling.None, data.getPageStaple( "2" ) );
		}
	}

	public class ModifyPrintTicketTests
	{
		[Fact]
		public void ChangesTheOptionOfAFeatureTheTicketHas()
		{
			PrintTicket ticket = new PrintTicket { PageOrientation = PageOrientation.Portrait, Stapling = Stapling.None };

			// The feature and option are given as psk-prefixed keywords, and only the named
			// feature changes.
			PrintTicket changed = FormXpsPrint.ModifyPrintTicket( ticket, "psk:PageOrientation", "psk:Landscape" );

			Assert.Equal( PageOrientation.Landscape, changed.PageOrientation );
			Assert.Equal( Stapling.None, changed.Stapling );
		}

		[Fact]
		public void LeavesATicketWithoutTheFeatureAsItWasAndRefusesNull()
		{
			PrintTicket changed = FormXpsPrint.ModifyPrintTicket( new PrintTicket { Stapling = Stapling.StapleTopLeft },
			                                                      "psk:PageOrientation", "psk:Landscape" );

			// A feature the ticket lacks is not added.
			Assert.Null( changed.PageOrientation );
			Assert.Equal( Stapling.StapleTopLeft, changed.Stapling );
			Assert.Throws<ArgumentNullException>( () => FormXpsPrint.ModifyPrintTicket( null, "psk:PageOrientation", "psk:Landscape" ) );
		}
	}
}
