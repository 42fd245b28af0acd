/*
 * At Start, sets the CanvasScaler on the same object to match width or height, using the value
 * from Utils.
 */
using UnityEngine;

namespace FrameWork
{
	public class MatchScreen : MonoBehaviour
	{
		void Start ()
		{
			GetComponent<UnityEngine.UI.CanvasScaler> ().matchWidthOrHeight = Utils.GetMatchScreenAdjustor ();
		}
	}
}
