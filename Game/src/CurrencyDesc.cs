/*
 * Plain holder pairing a currency ID and amount with its item data.
 */
using JalleLix.SMQTypes;

public class CurrencyDesc
{
	public string ID;
	public int Amount;
	public ViewableItem data;
}
