/*
 * Checks that a PassivePower survives its message, database and string-dictionary encodings
 * unchanged. It also checks that StringDate converts between fixed-format strings, DateTime values
 * and numeric timestamps both ways under any culture, and that the Category helpers classify
 * combined flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common;
using Messages;
using ServiceMessages;
using Xunit;

public class MessageLayerTests
{
	static PassivePower Sample()
	{
		return new PassivePower {
			id = "p1", trigger = "onAttack", attacker_tags = { "melee", "tank" }, enemy_tags = { "ranged" },
			effect = "stun", parameters = { "time", "2" }, tidName = "TID_P1"
		};
	}

	[Fact]
	public void PassivePowerTravelsThroughMessagesDatabaseAndDictionary()
	{
		var power = Sample();
		Message message = Message.Create("Powers");
		power.Serialize(message);
		// A second, nearly empty power after the first checks that parsing with one shared offset
		// stops exactly at the end of the first record and starts the next one there.
		new PassivePower { id = "p2" }.Serialize(message);
		uint offset = 0;
		var first = new PassivePower();
		first.ParseFromMessage(message, ref offset);
		var second = new PassivePower();
		second.ParseFromMessage(message, ref offset);
		Assert.Equal(power, first);
		Assert.Equal(power.GetHashCode(), first.GetHashCode());
		Assert.Equal("p2", second.id);

		var stored = new PassivePower();
		stored.FromDatabaseObject(power.ToDatabaseObject());
		Assert.Equal(power, stored);

		var dict = new Dictionary<string, string>();
		power.SerializeIntoStrDictionary(dict, "a.");
		Assert.Equal(power, PassivePower.DeserializeFromStrDictionary(dict, "a."));
		// Entries are found only under their own prefix, so the same dictionary read with another
		// prefix yields null.
		Assert.Null(PassivePower.DeserializeFromStrDictionary(dict, "b."));
		// A non-numeric value under this key must surface as a FormatException rather than be
		// skipped.
		dict["a.enemy_tags@n"] = "x";
		Assert.Throws<FormatException>(() => PassivePower.DeserializeFromStrDictionary(dict, "a."));

		// Copy must not share lists: a tag added to the copy leaves the original with its two tags
		// and breaks equality.
		var copy = power.Copy();
		copy.attacker_tags.Add("extra");
		Assert.Equal(2, power.attacker_tags.Count);
		Assert.NotEqual(power, copy);
	}

	[Fact]
	public void StringDatesConvertBothWays()
	{
		DateTime date = StringDate.DateTime("2026-01-02 03:04:05.1234567");
		Assert.Equal("2026-01-02 03:04:05.1234567", StringDate.String(date));
		// Parsing is strict. Seven or four fraction digits parse, with 1230 giving 123
		// milliseconds, but a value with no fraction throws.
		Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, 123), StringDate.DateTime("2026-01-02 03:04:05.1230"));
		Assert.Throws<FormatException>(() => StringDate.DateTime("2026-01-02 03:04:05"));
		Assert.Equal("1970-01-02 00:00:00.5000000", StringDate.StringFromDBTimestamp(86400.5));
		Assert.Equal(86400.5, StringDate.DBTimestampFromString("1970-01-02 00:00:00.5000000"));
		CultureInfo culture = CultureInfo.CurrentCulture;
		// In .NET custom formats a bare ':' stands for the culture's time separator, so switching
		// it to '.' checks that String and DateTime still agree with each other.
		CultureInfo.CurrentCulture = new CultureInfo("") { DateTimeFormat = { TimeSeparator = "." } };
		try
		{
			Assert.Equal(date, StringDate.DateTime(StringDate.String(date)));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void CategoryFlagsAnswerTheUnitTests()
	{
		Category tank = Category.RegularHero | Category.Tank;
		Assert.True(tank.IsRegularHero() && tank.IsTank() && tank.IsArmyUnit());
		Assert.False(tank.IsDps() || tank.IsSupport() || tank.IsTitan() || tank.IsTotemUnit());
		Assert.True(Category.Invoker.IsArmyUnit());
		// Adding Totem to Invoker removes it from the army units, so IsArmyUnit depends on more
		// than one flag.
		Assert.False((Category.Invoker | Category.Totem).IsArmyUnit());
	}
}
