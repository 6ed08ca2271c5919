/*
 * Checks that RGAdSDKEnum members carry their text keys in Description attributes, which Key reads
 * by reflection from each member's enum field.
 */
using System.ComponentModel;
using System.Reflection;
using RGAdWaterfall;
using Xunit;

public class AdWaterfallTests
{
	static string Key(RGAdSDKEnum member) =>
		typeof(RGAdSDKEnum).GetField(member.ToString()).GetCustomAttribute<DescriptionAttribute>().Description;

	[Fact]
	public void MembersCarryTheirTextKeys()
	{
		Assert.Equal("unity_ads", Key(RGAdSDKEnum.UNITY_ADS));
		Assert.Equal("none", Key(RGAdSDKEnum.NONE));
	}
}
