// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3): only the component's shared
// instance and its bundle version field; it sends nothing.
public class GoogleAnalyticsV3 : UnityEngine.MonoBehaviour
{
	public static GoogleAnalyticsV3 instance;

	public string bundleVersion;

	// Called by the engine by name.
	void Awake()
	{
		instance = this;
	}
}
