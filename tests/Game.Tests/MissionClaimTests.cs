/*
 * Drives the Menu's daily mission claim button through a HostSession: a click with nothing to
 * claim, then completing the mission by console command, ending its day and claiming it. The test
 * checks the reward, the analytics event and the gacha screen, and that a fresh uncompleted
 * mission replaces the claimed one.
 */
using System;
using System.Linq;
using DeltaDNA;
using Host;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Metagame.Missions;
using StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>The daily mission's claim on the Menu, through the host's scenes and typed commands.</summary>
    [Collection("Engine")]
    public class MissionClaimTests : HostSession
    {
        private const string Claim = "click Canvas/UIManager/Menu/Mission/ClaimButton";

        [Fact]
        public void ACompletedMissionIsClaimedOnTheMenuForItsRewardAndItsDaysEndBringsANewOne()
        {
            PlayerSaveData profile = Service<IPlayerSaveDataService>().GetPlayerSaveData();
            Mission mission = Service<MissionService>().GetCurrentMission();
            Assert.StartsWith("no active", session.Run(Claim));

            // Completed, and its day over, as on a start two days later.
            session.Run("console CompleteMission");
            // Setting EndTime to now ends the mission's day; the 1.1 s wait lets the countdown
            // text refresh to zero.
            profile.MissionData.EndTime = DateTime.Now.Ticks;
            session.Wait(1.1f);
            Assert.Contains("Mission/MissionProgress/TimeRemaining: 00:00:00", session.Run("texts Canvas/UIManager/Menu/Mission"));
            Assert.Equal(string.Empty, session.Run(Claim));
            // A second click finds nothing to claim, so the reward is paid only once.
            Assert.StartsWith("no active", session.Run(Claim));
            Assert.Equal(250, profile.Coins.Amount);
            Assert.Single(DDNA.Instance.RecordedEvents, e => e.Name == "uiInteraction" && (string)e.Parameters["UIName"] == "homeGetMissionReward");
            Assert.Contains("GachaScreen", session.Run("screens"));

            session.Wait(0.5f);
            Mission next = Service<MissionService>().GetCurrentMission();
            Assert.NotEqual(mission.GetID(), next.GetID());
            Assert.False(next.IsCompleted());
            Assert.Null(Session.Find("Canvas/UIManager/Menu/Mission/ClaimButton"));
            Assert.Empty(Engine.Errors);
        }
    }
}
