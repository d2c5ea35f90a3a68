using System.Runtime.InteropServices;

namespace WAVERESAMPLING
{
	#region Structs
	/// <summary>
	/// Pack=1 removes padding so the struct matches the on-disk header byte for byte: 12 bytes
	/// here.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
	internal struct RIFFHDR
	{
		public uint typ1;	    // 'RIFF'
		/// <summary>
		/// Example: a 1,044-byte file stores 1036.
		/// </summary>
		public uint len; 	    // len of entire file from next byte to end ((uint)(filelen-8))
		public uint typ2;	    // 'WAVE'
	}

	/// <summary>
	/// Packed size is 24 bytes, so len for this chunk is 16.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
	internal struct FMTCHUNK
	{
		public uint signature;	      // 'fmt '
		public uint len;	          // length of this chunk, ((uint)(fmtlen-8))
		public ushort formatTag;
		public ushort wChannels;
		public uint dwSamplesPerSec;  // playback frequency
		public uint dwAvgBytesPerSec;
		/// <summary>
		/// Block align is channels times bytes per sample, e.g. stereo 16-bit gives 4.
		/// </summary>
		public ushort wBlockAlign;
		public ushort wBitsPerSample;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
	internal struct DATACHUNK
	{
		public uint signature;	// 'data'
		public uint len;	    // Length of raw data to playback
	}

	/// <summary>
	/// Assumes the fmt chunk is directly followed by data, giving a fixed 44-byte header.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
	internal struct WAVHDR
	{
		public RIFFHDR hdr;
		public FMTCHUNK fmt;
		public DATACHUNK data;
	}
	#endregion
}
