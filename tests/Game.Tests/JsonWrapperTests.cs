/*
 * Checks that JsonWrapper writes AchievementData to JSON and reads it back with its counters,
 * dictionaries, time span and version intact. It also checks that malformed input makes FromJson
 * return false with a null result instead of throwing.
 */
using System;
using Pelsara.Framework.External;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Implementation.Achievements;
using Xunit;

namespace Game.Tests
{
    public class JsonWrapperTests
    {
        [Fact]
        public void AchievementDataRoundTripsPrivateFieldsEnumAndIntKeyedDictionariesAndTimeSpans()
        {
            var data = new AchievementData();
            data.EnemyShipDestroyed(Enemy.Type.Scorpion);
            data.EnemyShipDestroyed(Enemy.Type.Scorpion);
            data.AbilityUsed(2, AbilityType.MainMagnet);
            data.SetGameplayTime(TimeSpan.FromMinutes(3));

            string json = JsonWrapper.ToJson(data, true);
            // The true argument to ToJson is passed for the output format; the round trip must
            // work with it.
            Assert.True(JsonWrapper.FromJson(json, out AchievementData loaded));

            Assert.Equal(2, loaded.AmountOfKilledEnemiesOfType(Enemy.Type.Scorpion));
            Assert.Equal(1, loaded.AmountOfUsageOfAbility(AbilityType.MainMagnet));
            Assert.Equal(1, loaded.ActivatedAbilitiesSlotCount[2]);
            // Four slot entries come back although only slot 2 was used.
            Assert.Equal(4, loaded.ActivatedAbilitiesSlotCount.Count);
            Assert.Equal(TimeSpan.FromMinutes(3), loaded.LongestSession);
            Assert.Equal(AchievementData.CURRENT_VERSION, loaded.VersionNumber);
            // The check is case-sensitive, so it only proves the PascalCase property name is not
            // written.
            Assert.DoesNotContain("GamesPlayed", json);
        }

        [Fact]
        public void InvalidJsonReportsFailureInsteadOfThrowing()
        {
            // The JSON is cut off right after a property name.
            Assert.False(JsonWrapper.FromJson("{ \"gamesPlayed\": ", out AchievementData loaded));
            Assert.Null(loaded);
        }
    }
}
