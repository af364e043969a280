public class WyChineseNumber
{
	static string[] number = new string[] { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
	static string ten = "十";

	/// <summary>
	/// Get Chinese Number From 0 代 99
	/// </summary>
	/// <param name="num">Number.</param>
	public static string GetNumberFrom0To99(int num)
	{
		if (num >= 0 && num < 10) // 数字的下标0...9
		{
			return number[num];
		}
		// 10 to 19 give forms like 一十五, with the leading 一 kept.
		if (num >= 10 && num < 100) // 至少为两位数
		{
			int x = num / 10; // 十位数
			int y = num % 10; // 个位数
			if (y == 0)
			{
				return number[x] + ten;
			}
			return number[x] + ten + number[y];
		}
		// Numbers out of range return this text instead of throwing, so callers must check for it.
		return "Invalid Number For Convert:" + num;
	}
}
