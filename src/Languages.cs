using UnityEngine;
using System;

/// <summary>
/// Languages Code
/// Taiwan Hong Kong		--> Traditional Chinese	--> zh-TW
/// Mainland China 			--> Simplified Chinese 	--> zh-CN
/// US, Europe and India 	--> English 			--> en-US
/// South Korea 			--> Korean				--> ko-KR
/// Japan					--> Japanese			--> ja
/// 
/// Reference
/// http://zh.wikipedia.org/wiki/国际化与本地化
/// http://www.science.co.il/language/Codes.php
/// http://technet.microsoft.com/zh-tw/windows/hh441723.aspx
/// http://www.microsoft.com/resources/msdn/goglobal/default.mspx
/// http://msdn.microsoft.com/zh-tw/library/dd465331.aspx
/// http://tools.ietf.org/html/bcp47
/// http://msdn.microsoft.com/zh-tw/goglobal/bb896001.aspx
/// http://msdn.microsoft.com/zh-tw/goglobal/bb896013.aspx
/// http://msdn.microsoft.com/zh-tw/library/ww886492%28v=vs.110%29.aspx
/// http://msdn.microsoft.com/zh-tw/library/hh441729.aspx
/// http://technet.microsoft.com/zh-tw/library/cc766408.aspx
/// http://www.immigroup.com/ToolsForMigration/TranslationGuide/languageCode.asp
/// </summary>

public static class Languages
{
	/// <summary>
	/// Only these five exact strings pass IsValid. The == comparison is ordinal and case-sensitive,
	/// so "zh-tw" and "ja-JP" are rejected. Japanese has no region subtag.
	/// </summary>
	public static readonly string CHT = "zh-TW";
	public static readonly string CHS = "zh-CN";
	public static readonly string ENG = "en-US";
	public static readonly string KOR = "ko-KR";
	public static readonly string JPN = "ja";	

	/// <summary>
	/// Throws ArgumentException for anything IsValid rejects, including null.
	/// </summary>
	public static void Validate(string text)
	{
		if (!IsValid(text))
		{
			throw new ArgumentException("Invalid language " + text);
		} 
	}

	public static bool IsValid(string text)
	{
		bool validLang = false;
		if (text == CHT || text == CHS || text == ENG || text == KOR || text == JPN)
		{
			validLang = true;
		} 
		return validLang;
	}
}
