/*
 * Turns an image file into a grid of on/off pixels and back into a two-colour bitmap. The
 * constructor allocates a Height by Width grid with every cell false. Generate scales the source
 * into a bitmap of the grid's size and sets each cell by comparing its brightness with a cut-off,
 * optionally dithering mid-tones. ToImage paints the grid onto a new bitmap, and GetPixel reads a
 * single cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Lorletor.Utils
{
	/// <summary> Class for extracting a black and white v. fast version of a bitmap. </summary>
	public class BlackAndWhiteImage
	{
		public readonly int Width;
		public readonly int Height;
		/// <summary>
		/// Outer list is rows indexed by y, and each row holds Width cells indexed by x, so every
		/// access is [y][x].
		/// </summary>
		readonly List<List<bool>> mPixels = new List<List<bool>>();

		public BlackAndWhiteImage( int width, int height )
		{
			this.Width = width;
			this.Height = height;

			for ( int y = 0; y < height; y++ )
			{
				var line = new List<bool>( width );
				for ( int x = 0; x < width; x++ )
				{
					line.Add( false );
				}
				this.mPixels.Add( line );
			}
		}
		public void Generate( string path, bool useDiffering, bool useInvert, float brightnessCutOff )
		{
			using ( var resultImage = new Bitmap( this.Width, this.Height ) )
			{
				// The fixed seed makes dithering repeatable, so the same input and settings always
				// give the same pattern.
				var ran = new Random( 18727322 );
				// With a null or empty path nothing is drawn, and the freshly created bitmap is
				// thresholded as it is.
				if ( ! string.IsNullOrEmpty( path ) )
				{
					using ( var origImage = new Bitmap( path ) )
					{
						using ( var g = Graphics.FromImage( resultImage ) )
						{
							Drawing.sDrawImage( g, origImage, 0, 0, this.Width, this.Height, 1f );
						}
					}
				}

				// value1 equals useInvert and marks dark pixels; value2 is its opposite and marks
				// bright ones.
				bool value1 = useInvert ? true : false;
				bool value2 = value1 ? false : true;
				for ( int y = 0; y < this.mPixels.Count; y++ )
				{
					var line = this.mPixels[y];
					for ( int x = 0; x < line.Count; x++ )
					{
						float colour = resultImage.GetPixel( x, y ).GetBrightness();
						if ( colour <= brightnessCutOff )
						{
							line[x] = value1;
						}
						else if ( useDiffering && colour < 0.99f && ran.Next( 0, (int)(colour*20) ) == 0 )
						{
							// A pixel above the cut-off but below 0.99 is still set dark with a
							// chance of one in (int)(colour*20); colour 0.5 gives Next(0,10), so
							// one in ten. Below 0.05 the bound is 0, Next returns 0, and the pixel
							// is always dark.
							line[x] = value1;
						}
						else
						{
							line[x] = value2;
						}
					}
				}
			}
		}
		public System.Drawing.Image ToImage( System.Drawing.Color back, System.Drawing.Color fore )
		{
			var ret = new Bitmap( this.Width, this.Height );
			// The bitmap is disposed only if painting throws; on success the caller owns it and
			// must dispose it.
			try
			{
				using ( var g = Graphics.FromImage(ret) )
				{
					g.Clear( back );
				}

				for ( int y = 0; y < this.mPixels.Count; y++ )
				{
					var line = this.mPixels[y];
					for ( int x = 0; x < line.Count; x++ )
					{
						// Only true cells are painted, so false cells keep the background colour
						// from Clear.
						if ( line[x] == true  )
						{
							ret.SetPixel( x, y, fore );
						}
					}
				}
			}
			catch { ret.Dispose(); throw; }

			return ret;
		}
		public bool GetPixel( int x, int y )
		{
			return this.mPixels[y][x];
		}
	}
}
