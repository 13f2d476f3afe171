/*
 * Static GDI+ helpers that draw onto a caller's Graphics: shapes, text that can be rotated,
 * centred and word-wrapped, and images blended with partial opacity. sDrawText relies on
 * sSplitText for wrapping, and both image routines build the same ColorMatrix that scales alpha.
 * sCreateCommandIcon composes two images with sDrawImage, and sAdjustColorBrightness scales colour
 * channels through sxApplyFactor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Lorletor.Utils
{
	/// <summary> Functions related to drawing or 2d graphics </summary>
	public static class Drawing
	{
		/// <summary>
		/// Applies the same factor to R, G and B and keeps alpha; factor below 1 darkens, above 1
		/// moves towards white, and a negative factor throws.
		/// </summary>
		public static Color sAdjustColorBrightness( Color orig, float factor )
		{
			return Color.FromArgb(
				(int)orig.A,
				(int)sxApplyFactor( orig.R, factor ),
				(int)sxApplyFactor( orig.G, factor ),
				(int)sxApplyFactor( orig.B, factor ) );
		}
		public static void sDrawLine( Graphics g, Pen pen, float x1, float y1, float x2, float y2 )
		{
			g.DrawLine( pen, x1, y1, x2, y2 );
		}
		public static void sDrawFilledBox( Graphics g, Color bg, Pen border, float x, float y, float sizeX, float sizeY )
		{
			var bgB = new System.Drawing.SolidBrush( bg );

			g.FillRectangle( bgB, x, y, sizeX, sizeY );
			g.DrawRectangle( border, x, y, sizeX, sizeY );
		}
		public static void sDrawFilledBox( Graphics g, Color bg, float x, float y, float sizeX, float sizeY )
		{
			var bgB = new System.Drawing.SolidBrush( bg );

			g.FillRectangle( bgB, x, y, sizeX, sizeY );
		}
		public static void sDrawFilledTriangle( Graphics g, Color bg, float x1, float y1, float x2, float y2, float x3, float y3 )
		{
			PointF[] points = new PointF[]
			{
				new PointF( x1, y1 ),
				new PointF( x2, y2 ),
				new PointF( x3, y3 )
			};

			g.FillPolygon( new SolidBrush(bg), points );
		}
		public static void sDrawTriangle( Graphics g, Pen pen, float x1, float y1, float x2, float y2, float x3, float y3 )
		{
			PointF[] points = new PointF[]
			{
				new PointF( x1, y1 ),
				new PointF( x2, y2 ),
				new PointF( x3, y3 )
			};

			g.DrawPolygon( pen, points );
		}
		/// <summary>
		/// x and y are the centre of the ellipse, shifted by half its size to get the top-left
		/// corner.
		/// </summary>
		public static void sDrawDot( Graphics g, Color bg, Pen border, float x, float y, float sizeX, float sizeY )
		{
			x -= sizeX/2f;
			y -= sizeY/2f;
			var bgB = new System.Drawing.SolidBrush( bg );

			g.FillEllipse( bgB, x, y, sizeX, sizeY );
			g.DrawEllipse( border, x, y, sizeX, sizeY );
		}
		public static void sDrawText( Graphics g, string text, Font font, Brush brush, float x, float y, float angle, bool centre )
		{
			sDrawText( g, text, font, brush, x, y, angle, centre, 0, 0 );
		}
		/// <summary>
		/// Moves the origin to (x, y) and rotates it by angle degrees, so all text is drawn
		/// relative to that point; ResetTransform at the end clears any transform the caller had
		/// set. Wrapping happens only when wrapWidth exceeds 0.001, and then at most maxLines lines
		/// are drawn, so maxLines must be positive for any wrapped line to appear.
		/// </summary>
		public static void sDrawText( Graphics g, string text, Font font, Brush brush, float x, float y, float angle, bool centre, float wrapWidth, int maxLines )
		{
			g.TranslateTransform( x, y );
			g.RotateTransform( angle );

			string[] lines = null;
			SizeF[] lineSizes = null;
			if ( wrapWidth > 0.001f )
			{
				sSplitText( g, text, font, wrapWidth, out lines, out lineSizes );
			}

			if ( centre )
			{
				// Unwrapped or single-line text is centred on the origin using its measured size.
				if ( lines == null || lines.Length == 1 )
				{
					var ss = g.MeasureString( text, font );
					g.DrawString( text, font, brush, ss.Width/-2, ss.Height/-2 );
				}
				else
				{
					// Sums the heights of the lines to be drawn and starts at minus half of that;
					// two lines of height 15 start at y = -15, centring the block.
					float yCur = 0;
					for ( int n = 0; n < lineSizes.Length && n < maxLines; n++ ) { yCur += lineSizes[n].Height; }
					yCur = yCur/-2;

					for ( int n = 0; n < lines.Length && n < maxLines; n++ )
					{
						var ss = lineSizes[n];
						text = lines[n];
						g.DrawString( text, font, brush, ss.Width/-2, yCur );
						yCur += ss.Height;
					}
				}
			}
			else
			{
				if ( lines == null )
				{
					g.DrawString( text, font, brush, 0, 0 );
				}
				else
				{
					float yCur = 0;
					for ( int n = 0; n < lines.Length && n < maxLines; n++ )
					{
						var ss = lineSizes[n];
						text = lines[n];
						g.DrawString( text, font, brush, 0, yCur );
						yCur += ss.Height;
					}
				}
			}

			g.ResetTransform();
		}
		/// <summary>
		/// Greedy word wrap: splits on spaces and tabs, keeps appending tokens while the measured
		/// width fits, and on overflow emits the previous text as a line and starts a new line with
		/// the token. A single token wider than wrapWidth becomes a line of its own. Tokens are
		/// rejoined with single spaces, and sizes is kept parallel to lines.
		/// </summary>
		public static void sSplitText( Graphics g, string orig, Font font, float wrapWidth, out string[] lines, out SizeF[] sizes )
		{
			List<string>	lLines = new List<string>();
			List<SizeF>		lSizes = new List<SizeF>();

			SizeF ss = new SizeF( 0, 0 );
			SizeF prevss = new SizeF( 0, 0 );
			string currentString = string.Empty;
			string prevString = string.Empty;

			var tokens = orig.Split(new char[]{' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
			foreach ( var token in tokens )
			{
				prevString = currentString;
				prevss = ss;

				if ( currentString.Length > 0 )
				{
					currentString = currentString + " " + token;
				}
				else
				{
					currentString = token;
				}
				ss = g.MeasureString( currentString, font );

				if ( ss.Width > wrapWidth )
				{
					if ( prevString.Length > 0 )
					{
						// prevss is empty when the previous text started just after a flush and
						// was never measured, so it is measured here.
						if ( prevss.IsEmpty ) { prevss = g.MeasureString( prevString, font ); }

						lLines.Add( prevString );
						lSizes.Add( prevss );

						currentString = token;
						// SizeF.Empty marks the current text as not yet measured.
						ss = SizeF.Empty;
					}
					else
					{
						lLines.Add( currentString );
						lSizes.Add( ss );
						currentString = string.Empty;
						ss = SizeF.Empty;
					}
				}
			}
			// Emits the last partial line, measuring it if it has no size yet.
			if ( currentString.Length > 0 )
			{
				if ( ss.IsEmpty ) { ss = g.MeasureString( currentString, font ); }
				lLines.Add( currentString );
				lSizes.Add( ss );
			}

			lines = lLines.ToArray();
			sizes = lSizes.ToArray();
		}

		/// <summary>
		/// Copies a width by height region from (sourceX, sourceY) to the same size at the
		/// destination. Only opacity values from 0.001 to 0.999 build a matrix that multiplies
		/// alpha by that value; anything else, including 0, draws fully opaque.
		/// </summary>
		public static void sDrawImagePart( Graphics g, Image img, float sourceX, float sourceY, float destinationX, float destinationY, float width, float height, float transperency )
		{
			ImageAttributes attr = null;
			if ( transperency >= 0.001f
				&&transperency <= 0.999f )
			{
				var matrixItems = new float[][] 
				{ 
					new float[] { 1, 0, 0, 0, 0 },
					new float[] { 0, 1, 0, 0, 0 },
					new float[] { 0, 0, 1, 0, 0 },
					new float[] { 0, 0, 0, transperency, 0 },
					new float[] { 0, 0, 0, 0, 1 }
				};

				ColorMatrix colorMatrix = new ColorMatrix(matrixItems) ;

				attr = new System.Drawing.Imaging.ImageAttributes();
				attr.SetColorMatrix( colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );
			}

			// Destination coordinates and size are truncated to whole pixels.
			var destRect = new System.Drawing.Rectangle( (int)destinationX, (int)destinationY, (int)width, (int)height );
			if ( attr == null )
			{
				g.DrawImage( img, destRect, sourceX, sourceY, width, height, System.Drawing.GraphicsUnit.Pixel );
			}
			else
			{
				g.DrawImage( img, destRect, sourceX, sourceY, width, height, System.Drawing.GraphicsUnit.Pixel, attr );
			}
		}
		public static void sDrawImage( Graphics g, Image img )
		{
			sDrawImage( g, img, 0, 0, img.Width, img.Height, 1f );
		}
		public static void sDrawImage( Graphics g, Image img, float destinationX, float destinationY )
		{
			sDrawImage( g, img, destinationX, destinationY, img.Width, img.Height, 1f );
		}
		public static void sDrawImage( Graphics g, Image img, float destinationX, float destinationY, float transperency )
		{
			sDrawImage( g, img, destinationX, destinationY, img.Width, img.Height, transperency );
		}
		/// <summary>
		/// Stretches the whole image into the destination rectangle, using the same alpha rule as
		/// sDrawImagePart.
		/// </summary>
		public static void sDrawImage( Graphics g, Image img, float destinationX, float destinationY, float destinationWidth, float destinationHeight, float transperency )
		{
			ImageAttributes attr = null;
			if ( transperency >= 0.001f
				&&transperency <= 0.999f )
			{
				var matrixItems = new float[][] 
				{ 
					new float[] { 1, 0, 0, 0, 0 },
					new float[] { 0, 1, 0, 0, 0 },
					new float[] { 0, 0, 1, 0, 0 },
					new float[] { 0, 0, 0, transperency, 0 },
					new float[] { 0, 0, 0, 0, 1 }
				};

				ColorMatrix colorMatrix = new ColorMatrix(matrixItems) ;

				attr = new System.Drawing.Imaging.ImageAttributes();
				attr.SetColorMatrix( colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );
			}

			var destRect = new System.Drawing.Rectangle( (int)destinationX, (int)destinationY, (int)destinationWidth, (int)destinationHeight );
			if ( attr == null )
			{
				g.DrawImage( img, destRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel );
			}
			else
			{
				g.DrawImage( img, destRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr );
			}
		}
		/// <summary>
		/// Returns a new bitmap the caller must dispose. With integer division a 32-pixel source
		/// gives xSource 20; the source is drawn at 20x20 top-left with 0.7 opacity and the command
		/// image at (10,10) sized 19x19, ending 2 pixels from the edge.
		/// </summary>
		public static Image sCreateCommandIcon( Image source, Image command )
		{
			var ret = new Bitmap( source.Width, source.Height);
			using ( var g = Graphics.FromImage(ret) )
			{
				float xSource = source.Width/3*2;
				float ySource = source.Height/3*2;

				Drawing.sDrawImage( g, source, 0, 0, xSource, ySource, 0.7f );
				Drawing.sDrawImage( g, command, source.Width-xSource-2, source.Height-ySource-2, xSource-1, ySource-1, 1f );
			}
			return ret;
		}

		/// <summary>
		/// Above 1 the channel moves towards 255 by max*factor/(factor+1): orig 55, factor 3 gives
		/// max 200 and 55+150 = 205; channels within 2 of 255 are unchanged. Below 1 it scales, so
		/// 200 at 0.5 gives 100.
		/// </summary>
		static byte sxApplyFactor( byte orig, float factor )
		{
			if ( factor < 0 )
			{
				throw new InvalidOperationException();
			}
			else if ( factor > 1f )
			{
				float max = 255 - orig;
				if ( max < 2f ) { return orig; }
				return (byte)( orig + (max/(factor+1))*factor );
			}
			else if ( factor < 1f )
			{
				return (byte)( orig*factor );
			}
			else
			{
				return orig;
			}
		}
	}
}
