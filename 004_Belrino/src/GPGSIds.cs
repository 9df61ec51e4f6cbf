/// <summary>
/// Holds one achievement identifier as a compile-time string constant.
/// </summary>
public static class GPGSIds {
	public const string achievement_selfie_at_the_eiffel_tower = "YOUR_ACHIEVEMENT_ID";
}
