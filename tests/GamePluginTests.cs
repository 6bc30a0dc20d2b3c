/*
 * Tests that run the plugin's shared components on real GameObjects, advancing frames with
 * Engine.Step and Engine.Run and checking what each component records or returns. Every test class
 * instance owns an EngineHost that is disposed after its test. All tests sit in the "Engine"
 * collection, which is never run in parallel with other collections, so they do not overlap on
 * shared engine state such as Time.time.
 */
using System;
using System.Collections.Generic;
using GamePlugin;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The shared components, driven through the stand-in's frame loop as the program runs them.</summary>
    [Collection("Engine")]
    public class GamePluginTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets a fresh host.
        /// </summary>
        readonly EngineHost m_Host = new EngineHost();

        public void Dispose()
        {
            m_Host.Dispose();
        }

        [Fact]
        public void DataComponentReplacesARepeatedKey()
        {
            DataComponent data = new GameObject("holder").AddComponent<DataComponent>();
            data.AddObject("CMDS", new[] { "-skipupdate" });
            // The same key is stored again, and the check expects the later value to replace the
            // first.
            data.AddObject("CMDS", "second");
            Assert.Equal("second", data.GetObject("CMDS"));
        }

        class RecordingDelegate : MonoBehaviourDelegate
        {
            public readonly List<string> m_Calls = new List<string>();
            public override void Start() { m_Calls.Add("Start"); }
            public override void OnMouseDown() { m_Calls.Add("OnMouseDown"); }
            public override void OnMouseUpAsButton() { m_Calls.Add("OnMouseUpAsButton"); }
            /// <summary>
            /// The collider's name is recorded so the test can see the argument passed through.
            /// </summary>
            public override void OnTriggerEnter(Collider other) { m_Calls.Add("OnTriggerEnter " + other.name); }
        }

        [Fact]
        public void MonoBehaviourFrameForwardsMessagesToItsDelegate()
        {
            var go = new GameObject("card");
            var frame = go.AddComponent<MonoBehaviourFrame>();
            var recorder = new RecordingDelegate();
            frame.SetDelegate(recorder);
            // The expected order puts Start first, so one frame runs before any message is sent.
            Engine.Step();
            go.SendMessage("OnMouseDown");
            go.SendMessage("OnMouseUpAsButton");
            var other = new GameObject("slot").AddComponent<Collider>();
            go.SendMessage("OnTriggerEnter", other);
            Assert.Equal(new[] { "Start", "OnMouseDown", "OnMouseUpAsButton", "OnTriggerEnter slot" }, recorder.m_Calls);
        }

        [Fact]
        public void UpdateComponentRestsWhileInactiveAndThenWaitsItsFrameTime()
        {
            var go = new GameObject("timer");
            var update = go.AddComponent<UpdateComponent>();
            var calls = new List<float>();
            update.m_FrameTime = 0.1f;
            update.SetUpdateFun(t => calls.Add(Time.time), false);
            // Ten frames with m_IsActived still false must produce no calls.
            Engine.Run(10);
            Assert.Empty(calls);

            update.m_IsActived = true;
            Engine.Run(9);
            // Each call comes once m_FrameTime has passed since the previous one, timed from that call.
            Assert.Equal(3, calls.Count);
            // Calls land only on frames, so each gap may exceed 0.1 by up to one FrameStep, and
            // falls short of it only by float error.
            for (int i = 1; i < calls.Count; i++)
                Assert.InRange(calls[i] - calls[i - 1], 0.1f - 1e-4f, 0.1f + Engine.FrameStep);
        }
    }

    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }
}
