using System;

namespace FirstFloor.XamlSpy.Platforms.WindowsPhone
{
	public static class WindowsPhonePlatformExtensions
	{
		/// <summary>
		/// Throws for null. Matching on the two platform names is exact and case-sensitive.
		/// </summary>
		public static bool IsSupportedPhonePlatform(this WindowsPhonePlatform platform)
		{
			if (platform == null)
			{
				throw new ArgumentNullException("platform");
			}

			return platform.Name == @"Windows Phone OS" || platform.Name == @"WindowsPhone";
		}
	}
}
