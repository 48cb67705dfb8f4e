using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Verse;
using Xunit;

namespace RimAlarm.Tests
{
    public class RuleTests : ModFixture
    {
        [Fact]
        public void EveryKeyTheSourceTranslatesIsInTheKeyedFile()
        {
            string source = File.ReadAllText(Path.Combine(ModRoot, "src", "RimAlarmMod.cs"));
            string[] keys = Regex.Matches(source, "\"(RimAlarm_\\w+)\"\\.Translate").Select(m => m.Groups[1].Value).Distinct().ToArray();

            Assert.Equal(24, keys.Length);
            Assert.All(keys, key => Assert.NotEqual(key, key.Translate("a", "b").ToString()));
        }
    }
}
