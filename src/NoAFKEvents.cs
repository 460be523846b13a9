/*
 * Tracks the position of each character ZDO that the network reports and flags any that stay still
 * longer than the configured AFK time. It then vetoes random events located at a flagged
 * character. FixedUpdate adds up time and runs CheckAFKPlayers once per check interval. The
 * CheckBase postfix also runs it, so the AFK set is fresh before an event is judged. The static
 * instance carries the timer, playerInfo and afkPlayers between these callers, and the Game.Start
 * prefix empties both collections.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace NoAFKEvents
{
    [BepInPlugin("PluginMaker.NoAFKEvents", "NoAFKEvents", "1.0.3")]
    public class NoAFKEvents : BaseUnityPlugin
    {
        public static ManualLogSource logger;
        public static NoAFKEvents instance;
        public readonly Harmony harmony = new Harmony("PluginMaker.NoAFKEvents");
        public HashSet<ZDO> afkPlayers = new HashSet<ZDO>();
        private Dictionary<ZDO, Info> playerInfo = new Dictionary<ZDO, Info>();
        /// <summary>
        /// Seconds since the last check; FixedUpdate and CheckAFKPlayers both reset it, and
        /// CheckAFKPlayers reads it to skip repeated calls.
        /// </summary>
        private float timer = 0;
        public static ConfigEntry<float> afkTime;
        public static ConfigEntry<float> checkFrequency;

        /// <summary>
        /// Holds the last sampled position and the level time of the last observed movement for one
        /// ZDO.
        /// </summary>
        private class Info
        {
            public Vector3 position;
            public float lastChange;

            public Info(ZDO zdo)
            {
                position = zdo.GetPosition();
                lastChange = Time.timeSinceLevelLoad;
            }
        }

        private void Awake()
        {
            instance = this;
            logger = Logger;

            harmony.PatchAll();

            afkTime = Config.Bind("General", "AFK Time (s)", 300f, "How long player should not be moving until recognized as AFK");
            checkFrequency = Config.Bind("General", "Check Frequency (s)", 30f, "Frequency of checking AFK players");
        }

        private void OnDestroy()
        {
            harmony.UnpatchSelf();
        }

        private void FixedUpdate()
        {
            if (timer > checkFrequency.Value)
            {
                CheckAFKPlayers();
                timer = 0;
            } else
            {
                // Inside FixedUpdate, Unity reports the fixed step here, so this sums physics
                // steps toward the next check.
                timer += Time.deltaTime;
            }
        }

        public void CheckAFKPlayers()
        {
            // Skips calls made within a tenth of a second of the previous check, such as several
            // CheckBase calls in one pass.
            if (timer < .1) { return; }
            if (ZNet.instance == null) { return; }
            timer = 0;
            // Forget players who left; a respawn is a new ZDO.
            foreach (var zdo in playerInfo.Keys.Except(ZNet.instance.GetAllCharacterZDOS()).ToList()) { playerInfo.Remove(zdo); afkPlayers.Remove(zdo); }
            foreach (var zdo in ZNet.instance.GetAllCharacterZDOS())
            {
                if (!playerInfo.ContainsKey(zdo))
                {
                    logger.LogDebug("Player not yet registered (" + zdo.GetString("playerName", "") + ")");
                    // A newly seen ZDO is only registered here; its idle time counts from now, so
                    // it cannot be flagged before a later check.
                    playerInfo.Add(zdo, new Info(zdo));
                } else
                {
                    var info = playerInfo[zdo];
                    // check and update position
                    var delta = Vector3.SqrMagnitude(info.position - zdo.GetPosition());
                    // The position is stored at every check, so movement is measured against the
                    // previous sample rather than where the ZDO first stopped.
                    info.position = zdo.GetPosition();
                    // This is a squared distance, so it means less than 0.01 units moved. With an
                    // AFK time of 300 and the last movement at 100 s, a still ZDO is flagged at
                    // the first check after 400 s.
                    if (delta < .0001)
                    {
                        // player did not move
                        if (Time.timeSinceLevelLoad - info.lastChange > afkTime.Value)
                        {
                            // player is AFK
                            if (afkPlayers.Add(zdo))
                            {
                                logger.LogMessage("Player is AFK (" + zdo.GetString("playerName", "") + ")");
                            }
                        }
                    } else
                    {
                        info.lastChange = Time.timeSinceLevelLoad;
                        if (afkPlayers.Remove(zdo))
                        {
                            logger.LogMessage("Player is no longer AFK (" + zdo.GetString("playerName", "") + ")");
                        }
                    }
                    
                }
            }
        }

        [HarmonyPatch(typeof(RandEventSystem), "CheckBase")]
        private class CheckBasePatch
        {
            public static void Postfix(ref RandomEvent ev, ref RandEventSystem.PlayerEventData player, ref bool __result)
            {
                // make sure AFK players have been checked before doing any events
                NoAFKEvents.instance.CheckAFKPlayers();
                Vector3 pos = player.position;
                // AFK ZDOs are matched to the event's player by position alone, within about 0.03
                // units. This postfix only ever turns a result to false.
                if (NoAFKEvents.instance.afkPlayers.Any(x => (x.GetPosition() - pos).sqrMagnitude < .001f))
                {
                    NoAFKEvents.logger.LogMessage("Player is AFK, prevented random event (" + ev.m_name + ") in his area.");
                    __result = false;
                }
            }
        }

        [HarmonyPatch(typeof(Game), "Start")]
        private class GameStartPatch
        {
            public static void Prefix()
            {
                // Only the tracked ZDOs and AFK flags are dropped here; the timer keeps its value.
                NoAFKEvents.instance.afkPlayers.Clear();
                NoAFKEvents.instance.playerInfo.Clear();
            }
        }
    }
}
