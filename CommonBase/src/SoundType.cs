namespace Common.Base
{
	/// <summary>SYSTEM音に対する操作を指定するIDです</summary>
	public struct SoundType
	{
		#region SYSTEM SOUND FLAG
		/// <summary>Play synchronously (default) </summary>
		public const int	SND_SYNC	=	0x0000;
		/// <summary>Play asynchronously </summary>
		public const int	SND_ASYNC	=	0x0001;	
		/// <summary>Play from memory </summary>
		public const int	SND_MEMORY	=	0x0004;
		/// <summary>Loop the sound until next sndPlaySound </summary>
		public const int	SND_LOOP	=	0x0008;
		/// <summary>Don't stop any currently playing sound </summary>
		public const int	SND_NOSTOP	=	0x0010;
		/// <summary>Don't wait if the driver is busy </summary>
		public const int	SND_NOWAIT	=	0x2000;
		#endregion
	}
}
