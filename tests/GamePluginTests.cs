using System.Collections.Generic;
using GamePlugin;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The shared components, driven through the stand-in's frame loop as the program runs them.</summary>
    [Collection("Engine")]
    public class GamePluginTests
    {
        public GamePluginTests()
        {
            Engine.Reset();
            Engine.RealTime = false;
        }

        [Fact]
        public void DataComponentKeepsItsObjectAndReplacesARepeatedKey()
        {
            var go = new GameObject("holder");
            DataComponent data = go.AddComponent<DataComponent>();
            data.SetObject("main");
            Assert.Null(data.GetObject("CMDS"));
            data.AddObject("CMDS", new[] { "-skipupdate" });
            data.AddObject("CMDS", "second");
            Engine.Run(2);
            Assert.Equal("main", go.GetComponent<DataComponent>().GetObject());
            Assert.Equal("second", data.GetObject("CMDS"));
            Assert.Null(data.GetObject("missing"));
        }

        class RecordingDelegate : MonoBehaviourDelegate
        {
            public readonly List<string> m_Calls = new List<string>();
            public override void Start() { m_Calls.Add("Start"); }
            public override void OnMouseDown() { m_Calls.Add("OnMouseDown"); }
            public override void OnMouseUpAsButton() { m_Calls.Add("OnMouseUpAsButton"); }
            public override void OnTriggerEnter(Collider other) { m_Calls.Add("OnTriggerEnter " + other.name); }
        }

        [Fact]
        public void MonoBehaviourFrameForwardsMessagesOnlyWithADelegate()
        {
            var go = new GameObject("card");
            var frame = go.AddComponent<MonoBehaviourFrame>();
            var recorder = new RecordingDelegate();
            frame.SetDelegate(recorder);
            Engine.Step();
            go.SendMessage("OnMouseDown");
            go.SendMessage("OnMouseUpAsButton");
            var other = new GameObject("slot").AddComponent<Collider>();
            go.SendMessage("OnTriggerEnter", other);
            Assert.Equal(new[] { "Start", "OnMouseDown", "OnMouseUpAsButton", "OnTriggerEnter slot" }, recorder.m_Calls);

            var bare = new GameObject("bare").AddComponent<MonoBehaviourFrame>();
            Engine.Step();
            bare.gameObject.SendMessage("OnMouseDown");
            bare.gameObject.SendMessage("OnTriggerExit", other);
        }

        [Fact]
        public void UpdateComponentWaitsItsFrameTimeRestartsAndRestsWhileInactive()
        {
            var go = new GameObject("timer");
            var update = go.AddComponent<UpdateComponent>();
            var calls = new List<float>();
            update.m_FrameTime = 0.1f;
            update.SetUpdateFun(t => calls.Add(Time.time), false);
            Engine.Run(10);
            Assert.Empty(calls);

            update.m_IsActived = true;
            float from = Time.time;
            Engine.Run(9);
            // Each call comes once m_FrameTime has passed since the previous one, timed from that call.
            Assert.Equal(3, calls.Count);
            Assert.True(calls[0] - from >= 0.0f);
            for (int i = 1; i < calls.Count; i++)
                Assert.InRange(calls[i] - calls[i - 1], 0.1f - 1e-4f, 0.1f + Engine.FrameStep);

            update.SetUpdateFun(update.m_Hander, false);
            Engine.Run(10);
            Assert.Equal(3, calls.Count);
        }
    }

    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }
}
