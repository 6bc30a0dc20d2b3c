using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The account's jobs from the login screen and the hall: the role, the account, the settings, the profile.</summary>
    public class AccountTests : GameTests
    {
        /// <summary>The screen's own check: an empty name sends nothing, a name with a filtered word (stringfilter.txt) is refused with a message.</summary>
        [Fact]
        public void TheCreateRoleScreenRefusesAnEmptyOrFilteredName()
        {
            StartServer("createrole.json");
            StartProgram();
            LogInAs("player2", "secret2");
            // The random name of the loaded name table comes first.
            InputField nameInput = null;
            Assert.True(EngineHost.RunUntil(() => (nameInput = GameObject.Find("createrole(Clone)/InputField")?.GetComponent<InputField>()) != null && nameInput.text != "", 300));

            HostPointer.Type(nameInput.gameObject, "");
            Click("createrole(Clone)/CreateBtn");
            Engine.Run(10);
            HostPointer.Type(nameInput.gameObject, "林badword");
            Click("createrole(Clone)/CreateBtn");

            Assert.True(EngineHost.RunUntil(() => Texts().Contains("角色名含有敏感字"), 30));
            Assert.Null(m_Server.WaitForPacket(18, 0));
        }
    }
}
