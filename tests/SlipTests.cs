/*
 * Three checks on values the lobby shows: the music and an effect each play the clip named for
 * them, soulshot list cells sit at distinct x positions, and filling a Grid_Quest twice opens no
 * form.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>Slips that gave wrong results, each seen where the game shows it.</summary>
    public class SlipTests : GameTest
    {
        [Fact]
        public void EachSoundPlaysItsOwnClip()
        {
            StartInMain();
            SoundControl sound = GameDataManager.Instance.m_cSoundControl;
            // Form_Main starts the lobby music, BGM_4
            Assert.Equal("BGM_4", sound.m_BGAudioSource.clip.name);
            sound.StartEffectAudio(SoundControl.PlayAudioName.SFX_50);
            // Effects play on one of several sources in m_EffectAudioSource, so the check passes
            // if any playing source holds the clip SFX_50.
            Assert.Contains(sound.m_EffectAudioSource, s => s.isPlaying && s.clip != null && s.clip.name == "SFX_50");
        }

        [Fact]
        public void SoulshotCellsStandSideBySide()
        {
            StartInMain();
            for (int i = 0; i < 2; i++)
                GameDataManager.Instance.InventoryInfoList.Add(new gStruct.InventoryInfo { sItemCode = "IGB00001", sItemType = string.Empty, iCount = 1 });
            Form_SoulshotListView form = GameDataManager.Instance.m_cNowOpenSceneControl.OpenForm(BaseSceneControl.FormName.SoulShotListView) as Form_SoulshotListView;
            Wait(1);
            float[] xs = Enumerable.Range(0, form.scrollView.childCount).Select(i => form.scrollView.GetChild(i).localPosition.x).ToArray();
            // Cells step by 290 along x: -215, 75, 365. Equal values would mean the cells are
            // stacked on one spot.
            Assert.Equal(new float[] { -215, 75, 365 }, xs);
        }

        [Fact]
        public void QuestCellStartsOnceHoweverOftenItIsFilled()
        {
            StartInMain();
            Grid_Quest cell = Engine.CreatePlaceholder("Grid_Quest").AddComponent<Grid_Quest>();
            Engine.Step();
            int opened = 0;
            cell.FormOpened += (name, obj) => opened++;
            gStruct.QuestState quest = new gStruct.QuestState { sQuestName = "Quest", sQuestType = "DAILY", iMaxValue = 1 };
            cell.Init(quest);
            // A second Init with the same quest must not raise FormOpened either, so the count
            // stays 0.
            cell.Init(quest);
            Assert.Equal(0, opened);
        }
    }
}
