using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace LoadBankUI
	{
	/// <summary>
	/// A picture box that behaves like a selectable button.
	/// </summary>
	public class PictureButton : System.Windows.Forms.PictureBox
		{
		// Local member variables
		protected bool isSelected;
		protected PictureButtonStyle pbsSelected = new PictureButtonStyle();
		protected PictureButtonStyle	pbsUnselected = new PictureButtonStyle();
		protected PictureButtonStyle	pbsDisabled = new PictureButtonStyle();
		protected bool _ActLikeRadioButton = true;
		protected bool _SelectOnClick = true;
		protected string grouping = "";
		protected ToolStripItemDisplayStyle _DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
		protected ContentAlignment _TextAlign = ContentAlignment.MiddleCenter;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initializes an instance of the <see cref="PictureButton"/> class.
		/// </summary>
		public PictureButton()
			{
			InitializeComponent();
			this.Margin = new Padding(0);
			// Bold 10pt matches the DefaultValue declared on Font, so the designer does not
			// serialise the font unless it is changed.
			this.Font = new Font(Control.DefaultFont.FontFamily, 10, System.Drawing.FontStyle.Bold);
			// Transparent back colour lets the parent show through around the state image.
			this.BackColor = Color.Transparent;
			this.BorderStyle = BorderStyle.None;
			}

		// public properties

		#region Public Properties

			#region Properties exposed from PictureBox

				#region Image

				/// <summary>
				/// Gets or sets the image that is displayed by the <see cref="PictureButton"/>.
				/// </summary>
				/// <value>
				/// The image displayed by the <see cref="PictureButton"/>.
				/// </value>
				[
				Browsable(false),
				EditorBrowsable(EditorBrowsableState.Never)
				]
				public new Image Image
					{
					get
						{
						// Hidden from the designer because the state images are drawn through
						// BackgroundImage by UpdateImageByState, not through Image.
						return base.Image;
						}
					set
						{
						base.Image = value;
						}
					}

				#endregion


				#region Font

				/// <summary>
				/// Gets or sets the font of the <see cref="Control.Text"/> associated with this control.
				/// </summary>
				/// <value>
				/// The <see cref="System.Drawing.Font"/> to apply to the text displayed by the control.
				/// The default is the value of the <see cref="Control.DefaultFont"/>.
				/// </value>
				[
				Browsable(true),
				EditorBrowsable(EditorBrowsableState.Always),
				DefaultValue(typeof(Font), "Microsoft Sans Serif, 10pt, style=Bold"),
				]
				public override Font Font
					{
					get
						{
						return base.Font;
						}
					set
						{
						base.Font = value;
						}
					}

				#endregion


				#region Text

				/// <summary>
				/// Gets or sets the text associated with the control.
				/// </summary>
				/// <value>The <see cref="Control.Text"/> value.</value>
				[
				Browsable(true),
				EditorBrowsable(EditorBrowsableState.Always),
				DefaultValue(typeof(string), ""),
				RefreshProperties(RefreshProperties.All),				
				]
				public override string Text
					{
					get
						{
						return base.Text;
						}
					set
						{
						base.Text= value;
						// Text is drawn in OnPaint rather than by the base PictureBox, so a change
						// must force a repaint.
						this.Invalidate();
						}
					}
				
				#endregion


				#region Margin

				/// <summary>
				/// Gets the space between controls.
				/// </summary>
				/// <value>A <see cref="Padding"/>.</value>
				[DefaultValue(typeof(Padding), "0,0,0,0" )]
				public new Padding Margin
					{
					get
						{
						return base.Margin;
						}
					set
						{
						base.Margin = value;
						}
					}

				#endregion


				#region Padding

				/// <summary>
				/// Gets or sets the padding within the control.
				/// </summary>
				/// <value>
				/// A <see cref="Padding"/>.
				/// </value>
				[DefaultValue(typeof(Padding), "0,0,0,0" )]
				public new Padding Padding
					{
					get
						{
						return base.Padding;
						}
					set
						{
						base.Padding = value;
						// Padding insets the text rectangle built in OnPaint, so a change must
						// repaint.
						this.Invalidate();
						}
					}

				#endregion

			#endregion


			#region ImageSelected

			/// <summary>
			/// Gets or sets the image displayed when the button is selected
			/// </summary>
			/// <value>
			/// An <see cref="Image"/>.
			/// </value>
			/// <remarks>
			/// If not set, the image will be null. If set to null while the control is selected, the ForeColorSelected will be
			/// displayed with ForeColorUnselected.
			/// </remarks>
			[DefaultValue(typeof(Image), null)]
			public Image ImageSelected
				{
				get
					{
					return pbsSelected.Image;
					}
				set
					{
					pbsSelected.Image = value;
					// Reapplies the current state so a new image shows at once if this state is
					// active.
					UpdateImageByState();
					}
				}

			#endregion


			#region ImageUnselected

			/// <summary>
			/// Gets or sets the image displayed when the button is not selected
			/// </summary>
			/// <value>
			/// An <see cref="Image"/>.
			/// </value>
			/// <remarks>
			/// If not set, the image will be null. If set to null while the control is not selected, the ForeColorUnSelected will be
			/// displayed with ForeColorSelected.
			/// </remarks>
			[DefaultValue(typeof(Image), null)]
			public Image ImageUnselected
				{
				get
					{
					return pbsUnselected.Image;
					}
				set
					{
					pbsUnselected.Image = value;
					UpdateImageByState();
					}
				}

			#endregion


			#region ImageDisabled

			/// <summary>
			/// Gets or sets the image displayed when the button is disabled
			/// </summary>
			/// <value>
			/// An <see cref="Image"/>.
			/// </value>
			/// <remarks>
			/// If not set, the image will be null. When disabled, ForeColorDisabled will be displayed
			/// </remarks>
			[DefaultValue(typeof(Image), null)]
			public Image ImageDisabled
				{
				get
					{
					return pbsDisabled.Image;
					}
				set
					{
					pbsDisabled.Image = value;
					UpdateImageByState();
					}
				}

			#endregion


			#region ForeColorSelected

			/// <summary>
			/// Gets or sets the text color of the control when the control is in a selected state.
			/// </summary>
			/// <value>The <see cref="Color"/> to use.</value>
			[DefaultValue(typeof(Color), "Black")]
			public Color ForeColorSelected
				{
				get
					{
					return pbsSelected.ForeColor;
					}
				set
					{
					pbsSelected.ForeColor = value;
					}
				}

			#endregion


			#region ForeColorUnSelected

			/// <summary>
			/// Gets or sets the text color of the control when the control is in a non-selected state.
			/// </summary>
			/// <value>The <see cref="Color"/> to use.</value>
			[DefaultValue(typeof(Color),"Black")]
			public Color ForeColorUnselected
				{
				get
					{
					return pbsUnselected.ForeColor;
					}
				set
					{
					pbsUnselected.ForeColor = value;
					}
				}
			#endregion


			#region ForeColorDisabled

			/// <summary>
			/// Gets or sets the text color of the control when the control is disabled.
			/// </summary>
			/// <value>The <see cref="Color"/> to use.</value>
			[DefaultValue(typeof(Color),"Black")]
			public Color ForeColorDisabled
				{
				get
					{
					return pbsDisabled.ForeColor;
					}
				set
					{
					pbsDisabled.ForeColor = value;
					}
				}
			#endregion


			#region Grouping

			/// <summary>
			/// Gets or sets the grouping of the control to support radio button functionality.
			/// </summary>
			/// <value>A <see cref="string"/> that indicates the grouping.</value>
			[DefaultValue(typeof(string), "")]
			public string Grouping
				{
				get
					{
					return this.grouping;
					}
				set
					{
					// Null and empty compare equal in BubbleOutTheSelected, so both put the button
					// in the same unnamed group.
					this.grouping = value;
					}
				}

			#endregion


			#region Selected

			/// <summary>
			/// Gets or sets a value indicating if the control has been selected, and displays accordingly
			/// </summary>
			/// <value>A <see cref="bool"/></value>
			[DefaultValue(typeof(bool), "false")]
			public bool Selected
				{
				get
					{
					return this.isSelected;
					}
				set
					{
					// The field must be set before RespondToSelectedChange, which reads isSelected
					// to decide whether to clear the other buttons. When those buttons are set to
					// false, their own RespondToSelectedChange does nothing, so the clearing does
					// not recurse.
					this.isSelected= value;
					// Selecting an already selected button still runs the full update and clears
					// its group again.
					this.Invalidate();
					RespondToSelectedChange();
					UpdateImageByState();
					}
				}

			#endregion  


			#region DisplayStyle

			/// <summary>
			/// Gets or sets a value that determines whether the button displays images, text, or text and images.
			/// </summary>
			/// <value>
			/// A <see cref="ToolStripItemDisplayStyle"/> value that indicates whether the button displays images, text, or text and images. The default is <see cref="ToolStripItemDisplayStyle.ImageAndText"/>.
			/// </value>
			[DefaultValue(typeof(ToolStripItemDisplayStyle), "ImageAndText")]
			public virtual ToolStripItemDisplayStyle DisplayStyle 
				{
				get { return this._DisplayStyle; }
				set 
					{
					_DisplayStyle = value;
					this.Invalidate();
					}
				}

			#endregion
            

			#region TextAlign

			/// <summary>
			/// Gets or sets a value that determines the alignment of the text displayed by the button.
			/// </summary>
			/// <value>
			/// A <see cref="ContentAlignment"/> value such as MiddleCenter.
			/// </value>
			[DefaultValue(typeof(ContentAlignment), "MiddleCenter")]
			public virtual ContentAlignment TextAlign 
				{
				get { return this._TextAlign; }
				set 
					{
					_TextAlign = value;
					this.Invalidate();
					}
				}

			#endregion
            

			#region ActLikeRadioButton

			/// <summary>
			/// Gets or sets a value indicating if the buttons should act like radio buttons.
			/// </summary>
			/// <value>A <see cref="bool"/></value>
			[DefaultValue(typeof(bool), "True")]
			public bool ActLikeRadioButton 
				{
				get { return _ActLikeRadioButton; }
				set { _ActLikeRadioButton = value; }
				}
			
			#endregion


			#region SelectOnClick

			/// <summary>
			/// Gets or sets a value indicating if the control should become selected when it is clicked.
			/// </summary>
			/// <value>A <see cref="bool"/>.</value>
			[DefaultValue(typeof(bool), "True")]
			public bool SelectOnClick 
				{
				get { return _SelectOnClick; }
				set { _SelectOnClick = value; }
				}

			#endregion

		#endregion


		// public methods
		#region PerformClick

		/// <summary>
		/// Programmatically raises the <see cref="OnClick"/> method.
		/// </summary>
		public void PerformClick()
			{
			OnClick(new EventArgs());
			}

		#endregion


		#region OnClick

		/// <summary>
		/// Raises the <see cref="Control.Click" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected override void OnClick(EventArgs e) 
			{
			// Click handlers run before the selection change, so they still see the previous
			// Selected value.
			base.OnClick (e);
			// A disabled button never becomes selected on click, including through PerformClick.
			if( this.Enabled)
				{
				if ( this._SelectOnClick )
				{
					this.Selected = true;
				}
			}
		}

        #endregion


		/// <summary>
		/// Raises the <see cref="Control.EnabledChanged" /> event and shows the style for the new state.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected override void OnEnabledChanged(EventArgs e)
			{
			base.OnEnabledChanged(e);
			UpdateImageByState();
			}


		// non-public methods
		#region UpdateImageByState

		/// <summary>
		/// Performs workflow functions required by a change in the controls selected/unselected state
		/// </summary>
		protected void UpdateImageByState()
			{
			this.ForeColor = (this.isSelected)? this.pbsSelected.ForeColor : this.pbsUnselected.ForeColor;
			this.BackgroundImage = (this.isSelected)? this.pbsSelected.Image : this.pbsUnselected.Image;
			if (!this.Enabled)
				{
				this.BackgroundImage = this.pbsDisabled.Image;
				this.ForeColor = this.pbsDisabled.ForeColor;
				}
			this.Invalidate();
			}
		
		#endregion


		#region RespondToSelectedChange

		/// <summary>
		/// Performs workflow functions required by a change in the controls selected/unselected state
		/// </summary>
		protected void RespondToSelectedChange()
			{
			// A disabled button that is selected in code keeps the other buttons in its group
			// selected.
			if( this.Enabled)
				{
				if(this.isSelected)
				{
						if (_ActLikeRadioButton)
						{
							this.BubbleOutTheSelected();
						} 
					}
				}
			}
		
		#endregion


		#region BubbleOutTheSelected

		/// <summary>
		/// Deselects all other PictureButtons in the current container that have the same grouping as this button
		/// </summary>
		protected void BubbleOutTheSelected()
			{
			// Only direct siblings under the same parent are treated as one group. Buttons in
			// other containers are untouched even with the same Grouping. A button with no parent
			// clears nothing.
			Control parentControl = this.Parent;
			if (parentControl == null)
				return;
			string current_grouping = this.Grouping ?? "";
			foreach (Control c in parentControl.Controls)
				{
				// The button itself is skipped, so it stays selected while its peers are cleared.
				bool isThizzMe = c.Equals(this);
				if (c is PictureButton) // we can optimize on most cases by filtering out non-PictureButtons
					{
					PictureButton mb = c as PictureButton;
					if (!isThizzMe && (current_grouping.Equals(mb.Grouping ?? "")))
						{
						// Each cleared peer runs its own Selected setter, so its image and colour
						// switch to the unselected style.
						mb.Selected = false;
						// A control stored in a peer's Tag is disabled along with the peer. This
						// method never re-enables it.
						if ((mb.Tag as Control) != null)
							{
							(mb.Tag as Control).Enabled = false;
							}
						}
					}
				}
			}
		
		#endregion


		#region TextAlignToStringFormat

		/// <summary>
		/// Converts a ContentAlignment value to a StringFormat object that can then be used to aligning any text.
		/// </summary>
		/// <param name="ta"/>
		/// <returns>A <see cref="StringFormat"/></returns>
		private static StringFormat TextAlignToStringFormat(ContentAlignment ta)
			{
			StringFormat sf = new StringFormat();
	
			// ContentAlignment values are single bits, in groups of four bits per row with one
			// unused bit in each group. The base-2 log gives the bit index, so the row is index/4
			// and the column is index%4. For MiddleCenter, 32 gives index 5, so the row is 5/4 = 1
			// and the column is 5%4 = 1, which is Center and Center. For BottomRight, 1024 gives
			// index 10, which is 2 and 2, Far and Far.
			int shift = 0;
			unchecked
				{
				switch (ta)
					{
					default : shift = (int)Math.Log((int)ta, 2); break;
					}
				}
	
			// StringAlignment Near, Center and Far are 0, 1 and 2, matching the row and column
			// numbers.
			sf.LineAlignment = (StringAlignment)(shift/4);
			sf.Alignment = (StringAlignment)(shift%4);
	
			return sf;
			}
		
		#endregion


		#region OnPaint

		/// <summary>
		/// Raises the <see cref="Control.Paint" /> event.
		/// </summary>
		/// <param name="pe">A <see cref="PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
			{
			// The base draws the background image first, so the text is painted over it.
			base.OnPaint(pe);

			// ToolStripItemDisplayStyle.Image and None draw no text.
			bool drawText = _DisplayStyle == ToolStripItemDisplayStyle.Text || _DisplayStyle == ToolStripItemDisplayStyle.ImageAndText;

			// ForeColor already holds the state colour set by UpdateImageByState, so the text
			// follows the selected, unselected or disabled state.
			PictureButtonStyle pbs = new PictureButtonStyle(null, this.ForeColor);

			if (drawText)
				{
				// prepare text and rectangle
				string label = Text;
				RectangleF compositeArea = this.ClientRectangle;
				Padding p = Padding;
				// The text rectangle is the client area shrunk by Padding on each side. With a
				// 100x40 client area and padding of 5, it is 90x30 at (5,5).
				RectangleF textLocation = new RectangleF(compositeArea.Left + p.Left,compositeArea.Top + p.Top,compositeArea.Width - p.Horizontal, compositeArea.Height - p.Vertical);
				StringFormat sf = TextAlignToStringFormat(this._TextAlign);
				pe.Graphics.DrawString(label, this.Font, new SolidBrush(pbs.ForeColor), textLocation, sf);
				}
			}
		
		#endregion


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if(components != null)
					{
					// Releases the designer container created in InitializeComponent.
					components.Dispose();
					}
				}
			base.Dispose( disposing );
			}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
			this.components = new System.ComponentModel.Container();
			}
		#endregion
		}


	#region PictureButtonStyle

	/// <summary>
	/// Represents the style of a PictureButton
	/// </summary>
	[Serializable]
	public class PictureButtonStyle
		{
		#region Image

		/// <summary>
		/// Gets or sets the<see cref="Image"/> that is displayed on a PictureButton.
		/// </summary>
		/// <value>An <see cref="Image"/> whose size is sized to match the Button.</value>
		[DefaultValue(typeof(Image), null)]
		public Image Image
			{
			get
				{
				return _Image;
				}
			set
				{
				_Image = value;
				}
			}

		#endregion

		#region ForeColor

		/// <summary>
		/// Retrieves the text color that is applied to the PictureButton.
		/// </summary>
		/// <value>
		/// A <see cref="System.Drawing.Color"/> value that sets the text color.
		/// </value>
		[DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
			{
			get
				{
				return _ForeColor;
				}
			set
				{
				_ForeColor = value;
				}
			}

		#endregion

		#region BackColor

		/// <summary>
		/// Retrieves the background color that is applied to the PictureButton.
		/// </summary>
		/// <value>
		/// A <see cref="System.Drawing.Color"/> value that sets the background color of the element.
		/// </value>
		[DefaultValue(typeof(Color), "Control")]
		public Color BackColor
			{
			get
				{
				return _BackColorr;
				}
			set
				{
				_BackColorr = value;
				}
			}

		#endregion


		// protected member variables
		protected Image _Image = null;
		/// <summary>
		/// Black matches the DefaultValue on ForeColor and on the three ForeColor properties of
		/// PictureButton.
		/// </summary>
		protected Color  _ForeColor = Color.Black;
		protected Color  _BackColorr = Color.FromKnownColor(System.Drawing.KnownColor.Control);


		#region CTORS

		/// <summary>
		/// Initializes a new instance of the PictureButtonStyle class.
		/// </summary>
		public PictureButtonStyle()
			{
			}
			
		/// <summary>
		/// Initializes a new instance of the PictureButtonStyle class.
		/// </summary>
		/// <param name="Image">
		/// An Image for the button
		/// </param>
		public PictureButtonStyle(Image Image, Color ForeColor)
			{
			// Stores the image reference as given. The style does not dispose it.
			_Image = Image;
			_ForeColor = ForeColor;
			}

		#endregion

		}

	#endregion
	}
