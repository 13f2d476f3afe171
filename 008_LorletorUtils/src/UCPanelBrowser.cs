/*
 * A WinForms control that shows a horizontal strip of slides: the selected one at its own size in
 * a central column and its neighbours shrunk on either side. Images come from the OnGenerateImage
 * handler per position and are cached in mSlides. xRender composes the background and slides into
 * mBase and shows it; xRenderOnlyLeftRightUpdate shows a copy of mBase with arrow overlays.
 * Clicking the side zones scrolls, hovering toggles the arrows, and resizing recomputes sizes,
 * clears the cache and redraws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Lorletor.Utils
{
	public class UCPanelBrowser : UserControl
	{
		public const float SELETED_WIDTH_FACTOR			= 0.5f;
		public const float UNSELETED_WIDTH_FACTOR		= 0.1f;
		public const int MAX_SLIDE_HEIGHT				= 500;
		public const float IMAGE_GAP					= 6f;
		public const float LEFTRIGHT_WIDTH				= 80f;

		public class Slide : IDisposable
		{
			public Image Large;
			public void Dispose()
			{
				if ( Large != null ) { Large.Dispose(); Large = null; }
			}
		}
		/// <summary>
		/// The handler receives a position plus the current maximum slide width and height;
		/// returning null means there is no slide there, which also stops scrolling past it.
		/// </summary>
		public delegate Image CreateImage( int position, int width, int maxHeight );
		public event CreateImage OnGenerateImage = null;

		/// <summary>
		/// Slides cached by position; entries outside the visible range are disposed on each
		/// render.
		/// </summary>
		readonly Dictionary<int, Slide> mSlides = new Dictionary<int,Slide>();
		/// <summary>
		/// Visible range and selection start at -1..1 around 0 until a resize recomputes them from
		/// the width.
		/// </summary>
		int mPositionLow = -1;
		int mPositionHigh = 1;
		int mPositionSelected = 0;
		int mMaxSlideWidth = 1;
		int mMaxSlideHeight = 1;
		public Color ShadowColor = Color.DarkGray;
		public Color TextColor = Color.Black;
		public Color LeftRightColor = Color.FromArgb( 120, ColorTranslator.FromHtml("#2573a4") );
		public Color LeftRightFrameColor = Color.FromArgb( 80, ColorTranslator.FromHtml("#2573a4") );

		/// <summary>
		/// Cached plain background, rebuilt lazily after a resize disposes it.
		/// </summary>
		Image mBG;
		/// <summary>
		/// The last composed frame without arrows; overlay frames are copies of it.
		/// </summary>
		Bitmap mBase = null;
		/// <summary>
		/// mRender* hold the requested overlay state and mDrawn* the shown state; the overlay is
		/// redrawn only when they differ.
		/// </summary>
		bool mRenderLeft = false;
		bool mRenderRight = false;
		bool mDrawnLeft = false;
		bool mDrawnRight = false;

		private System.ComponentModel.IContainer components = null;
		private PictureBox pbMain;

		public UCPanelBrowser()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Dropping the cache forces every visible slide to be regenerated by the handler.
		/// </summary>
		public void RefreshImage()
		{
			xClearSlides();
			xRender();
		}
		private void xScrollFoward()
		{
			// Scrolling happens only if the handler yields an image for the next position; setting
			// a render flag keeps the arrows visible after the redraw.
			if (xTryGetSlide( this.mPositionSelected + 1 ) == null ) { return; }
			mRenderLeft = false;
			mRenderRight = true;
			xSetNewPosition( this.mPositionSelected + 1 );
			xRender();
		}
		private void xScrollBackward()
		{
			if (xTryGetSlide( this.mPositionSelected - 1 ) == null ) { return; }
			mRenderLeft = true;
			mRenderRight = false;
			xSetNewPosition( this.mPositionSelected - 1 );
			xRender();
		}
		private void xRender()
		{
			if ( mBG == null )
			{
				mBG = new Bitmap( Math.Max( this.Width, 1 ), Math.Max( this.Height, 1 ) );
				using ( var g = Graphics.FromImage(mBG) )
				{
					g.Clear( this.BackColor );
				}
			}

			// Copies the keys because entries are removed inside the loop.
			foreach ( int pos in new List< int >(this.mSlides.Keys) )
			{
				if ( pos < mPositionLow
				   ||pos > mPositionHigh )
				{
					this.mSlides[pos].Dispose();
					this.mSlides.Remove(pos);
				}
			}

			var newImage = new Bitmap( mBG ) ;
			{
				using ( var g = Graphics.FromImage(newImage) )
				{
					for ( int position = mPositionLow; position <= mPositionHigh; position++ )
					{
						xDrawSlide( g, position );
					};
				}
			}

			// The shown image may be mBase or an overlay copy of it; mBase is disposed only when
			// it is not the shown image, and the shown image is disposed once, so no bitmap is
			// disposed twice.
			var oldImage = this.pbMain.Image;
			this.pbMain.Image = newImage;
			// Marking the overlay as not drawn makes the final call redraw the arrows over the new
			// frame.
			mDrawnLeft = mDrawnRight = false;

			if ( mBase != null &&mBase != oldImage )
			{
				mBase.Dispose();
			}
			mBase = newImage;

			if ( oldImage != null )
			{
				oldImage.Dispose();
			}

			xRenderOnlyLeftRightUpdate();
		}
		private void xClearSlides()
		{
			foreach ( var slide in this.mSlides.Values )
			{
				slide.Dispose();
			}

			this.mSlides.Clear();
		}

		private void xDrawSlide( Graphics g, int position )
		{
			Slide slide = this.xTryGetSlide( position );
			if ( slide == null ) { return; }

			// diff is the signed distance from the selected position, negative for slides on the
			// left.
			int diff = 0;
			if ( position < this.mPositionSelected )
			{
				diff = -(mPositionSelected - position);
			}
			else if ( position > this.mPositionSelected )
			{
				diff = position - mPositionSelected;
			}

			if ( diff == 0 )
			{
				// The selected slide keeps its own size, centred vertically, with its left edge at
				// the start of the mMaxSlideWidth column and 0.3 opacity.
				Drawing.sDrawImage(
						g,
						slide.Large,
						(this.Width - this.mMaxSlideWidth) / 2,
						( this.Height - slide.Large.Height )/2,
						0.3f );
			}
			else
			{
				// Side slides are scaled to a tenth of the control width, keeping aspect ratio.
				float smallSlideX = this.Width * UNSELETED_WIDTH_FACTOR;
				float smallSlideY = smallSlideX / slide.Large.Width * slide.Large.Height;

				float x = diff * ( IMAGE_GAP + smallSlideX );
				if ( diff < 0 )
				{
					// With Width 1000 the column spans 250..750 and a step is 106, so diff -1
					// lands at x 144 and diff 1 at 756, diff 2 at 862.
					x = ( this.Width - this.mMaxSlideWidth ) / 2 + diff * ( IMAGE_GAP + smallSlideX );
				}
				else
				{
					x = ( this.Width + this.mMaxSlideWidth ) / 2 + (diff-1) * ( IMAGE_GAP + smallSlideX ) + IMAGE_GAP;
				}

				Drawing.sDrawImage(
					g,
					slide.Large,
					x,
					( this.Height - smallSlideY )/2f,
					smallSlideX,
					smallSlideY,
					0.3f );
			}
		}
		/// <summary>
		/// Generates a slide on first request; when there is no handler or it returns null, nothing
		/// is cached and the next call asks again.
		/// </summary>
		private Slide xTryGetSlide( int position )
		{
			Slide slide = null;

			if ( ! this.mSlides.TryGetValue(position, out slide) )
			{
				if ( this.OnGenerateImage == null ) { return null; }

				slide = new Slide();
				slide.Large = this.OnGenerateImage( position, this.mMaxSlideWidth, this.mMaxSlideHeight );
				if ( slide.Large == null ) { return null; }

				this.mSlides.Add( position, slide );
			}

			return slide;
		}
		private void xSetNewPosition( int position )
		{
			this.mPositionSelected = position;

			// positionDif is how many side slides fit beside the column, plus one; Width 1000
			// gives 250/106, so 2+1 = 3 and the range is selected ±3.
			float spaceLeft = ( this.Width - this.mMaxSlideWidth ) / 2;
			float smallSlideWidth = this.Width * UNSELETED_WIDTH_FACTOR + IMAGE_GAP;
			int positionDif = (int)(spaceLeft / smallSlideWidth) + 1;

			this.mPositionLow = this.mPositionSelected - positionDif;
			this.mPositionHigh = this.mPositionSelected + positionDif;
		}
		/// <summary>
		/// Draws both arrows, each a filled triangle at 80% size inside an outlined one, centred
		/// vertically and LEFTRIGHT_WIDTH/2 from its edge, a quarter of the image height tall.
		/// </summary>
		private bool xDrawLeftRight( Graphics g, int width, int height )
		{
			float triangleWidth = 32f;
			float triangleHeight = height/4f;
			var linePen = new Pen(this.LeftRightFrameColor);

			float leftXCenter = LEFTRIGHT_WIDTH / 2f;
			float leftYCenter = height / 2f;
			float triWidth = triangleWidth * 0.8f;
			float triHeight = triangleHeight * 0.8f;
			Drawing.sDrawFilledTriangle( g, this.LeftRightColor,
				leftXCenter - triWidth, leftYCenter,
				leftXCenter + triWidth, leftYCenter - triHeight,
				leftXCenter + triWidth, leftYCenter + triHeight	);
			Drawing.sDrawTriangle( g, linePen,
				leftXCenter - triangleWidth, leftYCenter,
				leftXCenter + triangleWidth, leftYCenter - triangleHeight,
				leftXCenter + triangleWidth, leftYCenter + triangleHeight);

			float rightXCenter = width - (LEFTRIGHT_WIDTH/2f);
			float rightYCenter = height / 2f;
			Drawing.sDrawFilledTriangle( g, this.LeftRightColor,
				rightXCenter + triWidth, rightYCenter,
				rightXCenter - triWidth, rightYCenter + triHeight,
				rightXCenter - triWidth, rightYCenter - triHeight	);
			Drawing.sDrawTriangle( g, linePen,
				rightXCenter + triangleWidth, rightYCenter,
				rightXCenter - triangleWidth, rightYCenter + triangleHeight,
				rightXCenter - triangleWidth, rightYCenter - triangleHeight );


			return true;
		}
		/// <summary>
		/// Controls at least 160 wide treat everything left of the central column as the left zone;
		/// narrower ones use the first 40 pixels.
		/// </summary>
		private bool xIsInLeft( int x )
		{
			if ( this.Width >= (LEFTRIGHT_WIDTH*2) )
			{
				if ( x < (this.Width - mMaxSlideWidth) / 2 ) { return true; }
			}
			else
			{
				int width = (int)Math.Max(1, LEFTRIGHT_WIDTH/2);
				if ( x < width) { return true; }
			}

			return false;
		}
		private bool xIsInRight( int x )
		{
			if ( this.Width >= (LEFTRIGHT_WIDTH*2) )
			{
				// With Width 1000 and column width 500 this is x above 750; in narrow controls
				// anything past 40 pixels counts as right.
				if ( x > this.Width - mMaxSlideWidth/2) { return true; }
			}
			else
			{
				int width = (int)Math.Max(1, LEFTRIGHT_WIDTH/2);
				if ( x > width ) { return true; }
			}

			return false;
		}
		private void xRenderOnlyLeftRightUpdate()
		{
			// Does nothing until a first full render has produced mBase.
			if ( mBase == null ) { return; }

			if ( mDrawnLeft != mRenderLeft
			   ||mDrawnRight != mRenderRight )
			{
				var newImage = new Bitmap( mBase );
				using ( var g = Graphics.FromImage(newImage) )
				{
					// Either flag draws both arrows, and both drawn flags follow together.
					if ( mRenderLeft || mRenderRight )
					{
						xDrawLeftRight( g, newImage.Width, newImage.Height   );
						mDrawnLeft = mDrawnRight = true;
					}
					else
					{
						mDrawnLeft = mDrawnRight = false;
					}
				}

				var oldImage = this.pbMain.Image;
				this.pbMain.Image = newImage ;
				// The replaced image is disposed unless it is mBase, which must survive as the
				// source for later overlays.
				if ( oldImage != mBase ) { oldImage.Dispose(); }
			}
		}
		private void UCPanelBrowser_Load( object sender, EventArgs e )
		{
			RefreshImage();
		}

		private void pnMain_MouseDown( object sender, MouseEventArgs e )
		{
			if ( e.Button == System.Windows.Forms.MouseButtons.Left )
			{
				if ( xIsInLeft(e.X) )
				{
					xScrollBackward();
				}
				else if ( xIsInRight(e.X) )
				{
					xScrollFoward();
				}
			}
		}

		private void UCPanelBrowser_Resize( object sender, EventArgs e )
		{
			if ( mBG != null )
			{
				mBG.Dispose(); mBG = null;
			}

			xClearSlides();
			// Column width is half the control; height is the control minus two gaps, capped at
			// 500 and at least 1, so 1000x400 gives 500 and 388.
			mMaxSlideWidth = Math.Max( 1, (int)(this.Width*SELETED_WIDTH_FACTOR) );
			mMaxSlideHeight = Math.Max( 1, (int)(this.Height - IMAGE_GAP - IMAGE_GAP) );
			mMaxSlideHeight = Math.Min( MAX_SLIDE_HEIGHT, mMaxSlideHeight );

			// The visible range depends on the width, so it is recomputed for the new size before
			// redrawing.
			xSetNewPosition( this.mPositionSelected );
			xRender();
		}

		private void pbMain_MouseMove( object sender, MouseEventArgs e )
		{
			this.mRenderLeft = this.xIsInLeft(e.X);
			this.mRenderRight = this.xIsInRight(e.X);
			xRenderOnlyLeftRightUpdate();
		}

		private void pbMain_MouseEnter( object sender, EventArgs e )
		{

		}

		private void pbMain_MouseLeave( object sender, EventArgs e )
		{
			mRenderLeft = false;
			mRenderRight = false;
			this.xRenderOnlyLeftRightUpdate();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager( typeof(UCPanelBrowser) );
			this.pbMain = new PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbMain)).BeginInit();
			this.SuspendLayout();
			this.pbMain.BackColor = Color.Transparent;
			resources.ApplyResources( this.pbMain, "pbMain" );
			this.pbMain.Name = "pbMain";
			this.pbMain.TabStop = false;
			this.pbMain.MouseLeave += new EventHandler( this.pbMain_MouseLeave );
			this.pbMain.MouseMove += new MouseEventHandler( this.pbMain_MouseMove );
			this.pbMain.MouseDown += new MouseEventHandler( this.pnMain_MouseDown );
			this.pbMain.MouseEnter += new EventHandler( this.pbMain_MouseEnter );
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add( this.pbMain );
			this.Name = "UCPanelBrowser";
			this.Load += new EventHandler( this.UCPanelBrowser_Load );
			this.Resize += new EventHandler( this.UCPanelBrowser_Resize );
			((System.ComponentModel.ISupportInitialize)(this.pbMain)).EndInit();
			this.ResumeLayout( false );
		}
	}
}
