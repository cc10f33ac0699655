// Stand-in for the ad/channel SDK (CcClass): exiting quits the application; a video request is
// logged and no video is shown.
public class CcClass
{
	public static CcClass mInstance;

	CcClass()
	{
	}

	/// <summary>
	/// Creates the shared instance the first time; later calls keep it.
	/// </summary>
	public static void CreateInstance()
	{
		if (mInstance == null)
			mInstance = new CcClass();
	}

	public void on_app_exit()
	{
		UnityEngine.Application.Quit();
	}

	public static void post_show_video(int a, int b)
	{
		UnityEngine.Debug.Log("CcClass stand-in: post_show_video(" + a + ", " + b + ") requested; no video is shown");
	}
}
