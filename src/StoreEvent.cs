/*
 * Describes one store promotion: its kind, id, start and end times, and a ratio that defaults to
 * 1.
 */
using System;

public class StoreEvent
{
	public enum Kind
	{
		OnceGoldCoinBonus = 0, //單筆額外加碼獎勵
		GoldCoinBonus,		   //活動期間加碼獎勵

		Num
	}

	public Kind kind;
	public string         id = string.Empty;
	public DateTime   startTime;
	public DateTime     endTime;
	public double         ratio;
   
	public StoreEvent() {
		ratio = 1;
	}
}
