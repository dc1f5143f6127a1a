namespace MobileBullet
{
	using System;
	
	/// <summary>
	/// Manages the colour scheme in the style of the theme of a board; we call this
	/// when setting up views that have colourised elements so that the theme is
	/// respected by the app.
	/// 
	/// Theming is not based on individual iamges but on creating these views 'by hand'
	/// for the many tables in the app; the attempt here is to centralize the 'theme' rather
	/// than needing to keep it in multiple spots in each of the droid and ios code for creating
	/// views.
	/// 
	/// Note that this scheme revolves around the three-element device colour scheme
	/// in ZENVOTRO (in MagicDomainModel.cs, which is in turn related to the RGB implementation
	/// (e.g. the System.Drawing.Color implementation on Droid).
	/// </summary>
	public class ColourScheme<ColourType>
	{
		protected readonly Func<int, int, int, int, ColourType> m_ARGBToColour;
		
		public ColourScheme(Func<int, int, int, int, ColourType> ARGBToColour)
		{
			m_ARGBToColour = ARGBToColour;
			// Called here so the theme follows the current board from construction; call again
			// when the board changes, as the theme is not refreshed on its own.
			Update();
		}

		public void Update()
		{
        	var currentBoard = GlobalState.DOS.CurrentBoard;
        	// Falls back to the default theme when no board is selected.
        	m_Theme = (currentBoard == null) ? new ZENVOTROTheme() : currentBoard.Theme;
		}

		public ColourType White { get { return AsColour(m_Theme.White); } }
		public ColourType LightGrey { get { return AsColour(m_Theme.LightGrey); } }
		public ColourType NavGrey { get { return AsColour(m_Theme.NavGrey); } }
		public ColourType DarkGrey { get { return AsColour(m_Theme.DarkGrey); } }
		public ColourType Red { get { return AsColour(m_Theme.Red); } }
		public ColourType Green { get { return AsColour(m_Theme.Green); } }
		public ColourType Black { get { return AsColour(m_Theme.Black); } }
		/// <summary>
		/// Black with alpha 0, so only the zero alpha matters to the result.
		/// </summary>
		public ColourType Transparent { get { return AsColour(m_Theme.Black, 0); } }
		
		public ColourType RedBtnText(bool enabled) { return enabled ? White : NavGrey; }
		public ColourType ProfileRowBkbd(bool completed) { return completed ? Green : NavGrey; }
		public ColourType ProfileRowFieldNameColor(bool completed) { return (completed) ? White : Black;  }
		public ColourType ProfileRowFieldValueColor(bool completed) { return (completed) ? White : LightGrey; }
		public ColourType BoardNavQuestionBkgd(bool answered) { return answered ? Green : White; }
		public ColourType BoardNavQuestionText(bool answered) { return answered ? White : DarkGrey; }
		public ColourType BoardNavTickColour(bool answered) { return answered ? White : LightGrey; }
		public ColourType BoardNavArrowColour(bool answered) { return answered ? White : Red; }
		public ColourType CompletableListItemBkgd(bool complete) { return complete ? Green : White; }
		public ColourType CompletableListItemTextColour(bool complete) { return complete ? White : Black; }
		public ColourType CompletableListItemCheckColour(bool complete) { return complete ? White : LightGrey; }
		public ColourType CompletableListItemCornerArrowColour(bool complete) { return complete ? White : Red; }

		/// <summary>
		/// The converter is given alpha first, then red, green and blue, each widened to 0..255
		/// ints; alpha defaults to fully opaque.
		/// </summary>
		protected virtual ColourType AsColour(RGB rgb, byte a = 255)
		{
			return m_ARGBToColour((int) a, (int) rgb.R, (int) rgb.G, (int) rgb.B);
		}
		
		/// <summary>
		/// Initialised here as well so the field is never null, though the constructor replaces it
		/// at once.
		/// </summary>
		protected ZENVOTROTheme m_Theme = new ZENVOTROTheme();
	}
}
