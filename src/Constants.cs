public static class Constants
{
	public const int one = 1;
	public const int three = 3;
}
