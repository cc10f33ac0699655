/// <summary>
/// The four plain colours come first (getRandomColor picks 0..3 and colour tests compare against
/// joker); auto is last, above every colour.
/// </summary>
public enum BubbleColor
{
	blue,
	white,
	orange,
	violet,
	joker,
	block,
	bomb,
	auto
}
