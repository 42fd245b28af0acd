/*
 * Shared helpers: away-from-zero rounding, a cached screen-match value for CanvasScaler, the
 * per-version data folder, file MD5 in hex and Unix timestamps.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace FrameWork {
	public class Utils {
		//四舍五入
		public static int RoundToInt( float f )
		{
			// Halves round away from zero: 2.5 gives 3 and -2.5 gives -3, where Math.Round's
			// default would give 2 and -2.
			return (int)Math.Round( f, MidpointRounding.AwayFromZero);
		}

		//是否宽屏
		//原始比例已固定为9/16（*0.5622）
		private static float adjustor = -1.0f;
		public static float GetMatchScreenAdjustor()
		{
			// adjustor starts at -1 as a not-yet-computed mark, so the screen is measured only
			// once.
			if( adjustor < -0.5f )
			{
				float longSideRatio = 0.5622189f;
				float currentRatio = (float)Screen.width / (float)Screen.height;

				if( currentRatio < longSideRatio )
				{
					//现在竖的，按照最竖的比例
					adjustor = longSideRatio / currentRatio;
				}

				// Only a screen narrower than the ratio changes adjustor, so the result is 0 for
				// such a screen and 1 otherwise. For example, 1080x2340 gives a ratio of 0.4615
				// and an adjustor of 1.218, which then becomes 0; 1080x1920 gives 0.5625, so
				// adjustor stays -1 and becomes 1.
				if( Math.Abs( adjustor + 1) < Single.Epsilon )
				{
					adjustor = 1;
                }
				else
				{
					adjustor = 0;

				}
			}
			return adjustor;
		}

		public static string DataPath {
			get {
				// Builds persistentDataPath, then the lower-cased product name, then the version,
				// each followed by a slash.
				return string.Format ("{0}/{1}/{2}/", Application.persistentDataPath, Application.productName.ToLower(), Application.version);

			}
		}

		/// <summary>
		/// 返回Md5码
		/// </summary>
		public static string md5file( string file ) {
			try {
				FileStream fs = new FileStream( file, FileMode.Open);
				System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
				byte[] retVal = md5.ComputeHash( fs );
				fs.Close();
				StringBuilder sb = new StringBuilder();
				for( int i = 0; i < retVal.Length; i++ ) {
					// Writes two lowercase hex digits per byte, so the 16-byte MD5 becomes 32
					// characters.
					sb.Append( retVal[i].ToString( "x2" ) );
				}
				return sb.ToString();
			} catch( Exception ex ) {
				// Any failure is rethrown as a plain Exception that carries only the original
				// message.
				throw new Exception( "md5file() fail, error:" + ex.Message );
			}
		}

		/// <summary>
		/// 返回Md5码 带总长度
		/// </summary>
		public static string md5file( string file, out long size ) {
			try {
				FileStream fs = new FileStream( file, FileMode.Open);
				size = fs.Length;
				System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
				byte[] retVal = md5.ComputeHash( fs );
				fs.Close();
				StringBuilder sb = new StringBuilder();
				for( int i = 0; i < retVal.Length; i++ ) {
					sb.Append( retVal[i].ToString( "x2" ) );
				}
				return sb.ToString();
			} catch( Exception ex ) {
				throw new Exception( "md5file() fail, error:" + ex.Message );
			}
		}

		/// <summary>
		/// Unix time in seconds, or in milliseconds when isSecond is false.
		/// </summary>
		public static long GetTimeStamp( bool isSecond = true ) {
			TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
			long timeStamp;
			if (isSecond) {
				timeStamp = Convert.ToInt64(ts.TotalSeconds);
			} else {
				timeStamp = Convert.ToInt64(ts.TotalMilliseconds);
			}

			return timeStamp;
		}
	}
}
