namespace PhoneCommunicationManager
{
	public enum DefImageType : int
	{
		P1	= 0,
		B1	= 1,
		B2	= 2,
		M1	= 3,
		DF	= 4,
		NONE	= 5,		// the phone's "0": no default number
		UNDEF	= 6,		// a value the phone sent that is none of the above
		Empty	= 7		// not chosen yet
	}
	/// <summary>
	/// Values are explicit, so reordering members keeps their stored numbers.
	/// </summary>
	public enum TiffCompressionEnum : int
	{
		CCITT3 = 0,
		CCITT4 = 1,
		LZW = 2,
		RLE = 3,
		None = 4,
		Unspecified = 5
	};
	public enum ImageCornerEnum : int
	{
		TopLeft = 0,
		TopRight = 1,
		BottomRight = 2,
		BottomLeft = 3,
		Center = 4
	}
	/// <summary>
	/// Decides which side wins when GUI and SL data conflict.
	/// </summary>
	public enum MergeType : int
	{
		GuiOverrules = 0,
		SLOverrules = 1,
	}
}
