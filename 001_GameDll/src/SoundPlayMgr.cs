/*
 * Plays sounds from a component attached to the main camera. Clips arrive either through
 * asynchronous Asset loads that carry an AudioClipArg in m_ExtenData and finish in
 * OnSoundClipHasLoaded, or directly from assets that AssetMgr already holds. Each named channel
 * keeps at most one player object in m_FixedChannelSounds: a new clip either replaces it or is
 * dropped, and a non-looping player removes itself after its clip length. Effects played without a
 * channel go into m_SoundEftsList, which Update prunes once they stop. Volumes are read from the
 * saved values SoundBgVal, SoundPyVal and SoundEftVal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GamePlugin;
using LitJson;



namespace GameDll
{
    /// <summary>
    /// Carries the target channel, the volume and the loop flag through an asset load to
    /// OnSoundClipHasLoaded; m_Loop is false unless set, and in this file only PlayBgMusic sets it.
    /// </summary>
    public class AudioClipArg
    {
        public string m_Channel;
        public float m_Val;
        public bool m_Loop;
        public AudioClipArg(string cn, float val)
        {
            m_Channel = cn;
            m_Val = val;
        }
        
    }

    public class SoundPlayMgr : MonoBehaviour
    {
        /// <summary>
        /// Chooses the source used by PlayGuideDubbing: a separate "soundguide/" pack per name
        /// loaded asynchronously, or the shared "soundsguide" pack fetched from AssetMgr.
        /// </summary>
        public static bool UseDubbingSoundSinglePack = true;


        private List<AudioSource> m_SoundEftsList = new List<AudioSource>();
        /// <summary>
        /// Maps a channel name to its player GameObject. A freed slot is set to null rather than
        /// removed, and every reader here treats a null value as a free channel.
        /// </summary>
        Hashtable m_FixedChannelSounds = new Hashtable();

        private static SoundPlayMgr s_instence = null;
        /// <summary>
        /// On the first call, adds this component to MainMonoBehaviour.s_MainCamera, so that object
        /// must already exist.
        /// </summary>
        public static SoundPlayMgr GetInstance()
        {
            if (s_instence == null)
            {
                s_instence = MainMonoBehaviour.s_MainCamera.AddComponent<SoundPlayMgr>();
            }
            return s_instence;
        }

		public void Update(){
			// Walks backwards so that removing an entry does not skip the next one; sources that
			// are still playing, or that compare equal to null, are left in the list.
			for (int i = m_SoundEftsList.Count - 1; i >= 0; i--) {
				var source = m_SoundEftsList[i];

				if (source == null || source.isPlaying) {
					continue;
				} 

				Util.SafeDestroyObject(source.gameObject);
				m_SoundEftsList.Remove(source);
			}
		}

        public bool IsSetSoundEftMute()
        {
            // Any saved effect volume below 0.05 counts as muted; for example 0.04 mutes effects
            // and 0.05 does not.
            if (GetSoundEftVal() < 0.05f)
            {
                return true;
            }
            return false;
        }

        public float GetSoundEftVal()
        {
            return MainMonoBehaviour.s_CommonSaveFile.GetFloat("SoundEftVal");
        }

        /// <summary>
        /// Returns null when the channel has no stored player, when the stored player compares
        /// equal to null, or when it has no AudioSource.
        /// </summary>
        AudioSource GetAudioSourceByChanel(string chanel)
        {
            GameObject player = (GameObject)m_FixedChannelSounds[chanel];
            if (player != null)
            {
                AudioSource source = player.GetComponent<AudioSource>();
                if (source != null)
                {
                    return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Only stops playback; the player object and its slot in m_FixedChannelSounds remain.
        /// </summary>
        void StopChannel(string chanel)
        {
            AudioSource source = GetAudioSourceByChanel(chanel);
            if (source != null)
            {
                source.Stop();
            }
        }

        /// <summary>
        /// With a null channel the new player is neither registered nor renamed, so only the
        /// delayed cleanup in PlayClipInChannel will remove it.
        /// </summary>
        GameObject CreateChannelPlayer(string chanel)
        {
            GameObject player = new GameObject();
            player.transform.SetParent(transform);
            if (chanel != null)
            {
                m_FixedChannelSounds[chanel] = player;
                player.name = chanel;
            }
            return player;
        }

        /// <summary>
        /// A null clip is logged and ignored before any existing player is touched.
        /// </summary>
        void PlayClipInChannel(AudioClip clip, string chanel, float val, bool loop = false,bool isReplace = true)
        {
            if (clip == null)
            {
                LogUtil.Log("clip == null name = "  + chanel);
                return;
            }            

            LogUtil.Log("PlayClipInChannel name = " + chanel );


            if ( chanel !=null  )
            {
                GameObject player = (GameObject)m_FixedChannelSounds[chanel];
                if ( player != null )
                {
                    // With isReplace false, a busy channel keeps its current sound and the new
                    // clip is discarded; otherwise the old player is destroyed and its slot
                    // cleared before a new one is created.
                    if (!isReplace  )
                    {
                        return;
                    }
                    LogUtil.Log("PlayClipInChannel Destroy name = " + chanel);
                    UnityEngine.Object.Destroy(player);
                    m_FixedChannelSounds[chanel] = null;
                }


            }

            GameObject player2 = CreateChannelPlayer(chanel);
            if (player2 == null)
            {
                return;
            }

            // Guide and card voice duck each other. Starting a guide cuts the volume of a
            // registered card voice to a quarter (0.8 becomes 0.2), and that lowered volume stays
            // on the source. A card voice that starts while a guide player is registered begins at
            // a quarter of val.
            if (  chanel == ESoundPlayChannel.Guide.ToString() )
            {
                AudioSource source = GetAudioSourceByChanel(ESoundPlayChannel.CardVoice.ToString());
                if (source != null)
                {
                    source.volume = source.volume * 1.0f / 4.0f;
                }
            }

            if (chanel == ESoundPlayChannel.CardVoice.ToString())
            {
                if (GetAudioSourceByChanel(ESoundPlayChannel.Guide.ToString()) != null)
                {
                    val = val * 1.0f / 4.0f;
                }
            }

            AudioSource player2Audio = player2.AddComponent<AudioSource>();
            player2Audio.clip = clip;
            player2Audio.volume = val;
            player2Audio.rolloffMode = AudioRolloffMode.Linear;
            player2Audio.loop = loop;
            player2Audio.Play();

            // Looping players stay until they are replaced or destroyed elsewhere. A one-shot
            // player destroys itself after clip.length seconds, and clears its channel slot only
            // if it still owns that slot, so a later replacement is not cleared.
            if ( !loop )
            {
                Util.DelayCall(clip.length, player2, delegate ()
                {
                    if ( chanel != null )
                    {
                        if ( (GameObject)m_FixedChannelSounds[chanel] == player2)
                        {
                            m_FixedChannelSounds[chanel] = null;
                        }
                    }
                    Util.SafeDestroyObject(player2);
                });
            }
        }

        /// <summary>
        /// The loop flag travels through the argument, while isReplace keeps its default of true,
        /// so a clip loaded asynchronously always replaces the current player on its channel.
        /// </summary>
        public void OnSoundClipHasLoaded(System.Object obj, string packName)
        {
            Asset asset = (Asset)obj;
            if (asset == null)
            {
                return;
            }            
            AudioClipArg arg = asset.m_ExtenData as AudioClipArg;
            AudioClip clip = (AudioClip)asset.GetObject();
            if ( arg != null && clip != null)
            {
                PlayClipInChannel(clip, arg.m_Channel, arg.m_Val,arg.m_Loop);
            }
            asset.Unload(false);
        }

        public void StopBgMusic()
        {
            StopChannel(ESoundPlayChannel.BG.ToString());
        }
        //设置背景声音播放大小
        public void UpdateBgMusicValue(float val)
        {
            AudioSource player = GetAudioSourceByChanel(ESoundPlayChannel.BG.ToString());
            if (player != null)
            {
                player.volume = val;
            }
        }

        /// <summary>
        /// Background music loops on the BG channel and, through channel replacement, takes the
        /// place of any track already playing there. InitCommonSaveSetting runs before SoundBgVal
        /// is read.
        /// </summary>
        public void PlayBgMusic(string name)
        {
            try
            {
                SettingUI.InitCommonSaveSetting();
                float val = MainMonoBehaviour.s_CommonSaveFile.GetFloat("SoundBgVal");
                Asset asset = new Asset("soundsbg/" + name, name);
                AudioClipArg arg = new AudioClipArg(ESoundPlayChannel.BG.ToString(), val);
                arg.m_Loop = true;
                asset.m_ExtenData = arg;
                asset.AddLoadedCallBackFun(OnSoundClipHasLoaded);
                asset.StartLoad();
            }
            catch (System.Exception error)
            {
                LogUtil.Log("play Error name = " + name);
            }

        }

        /// <summary>
        /// Looks up HeroSounds, then the hero id as text, then val, in the client config. Any
        /// failure, such as a missing key, is logged and falls back to a built name: headId 3 with
        /// val "win" gives "yuyin3_win".
        /// </summary>
        public static string GetSoundMessageName( int headId , string val )
        {
            JsonData jsonData = Util.GetClientValueConfig();
            try
            {
                return jsonData["HeroSounds"][""+headId][val].ToString();
            }
            catch ( System.Exception error )
            {
                LogUtil.Log("GetSoundMessageName Error " + headId + " " + val + "  :" + error.Message);
            }
            return "yuyin" + headId + "_" + val ;
        }


        public void  PlayCardVoice(string act , Card card ,int chanel = 0)
        {
            try
            {
                // The file name is act followed by the base card id, or act followed by the card's
                // sound title when that title is non-empty.
                string voiceName = act + CardData.GetBaseCardId(card.m_CardId);
                if (card.m_CardData != null && card.m_CardData.m_SoundTitle != null && card.m_CardData.m_SoundTitle.Length >= 1)
                {
                    voiceName = act + card.m_CardData.m_SoundTitle;
                }
                float val = MainMonoBehaviour.s_CommonSaveFile.GetFloat("SoundPyVal");
                string packName = "soundpeiyin/" + voiceName;
                
                if (!Util.CheckHasDataFile(packName))
                {
                    LogUtil.Log("PlayCardVoice Has No File " + voiceName);
                    return;
                }

                string channel = ESoundPlayChannel.CardVoice.ToString();

                // A card voice never interrupts another one. The check sees only players that
                // already exist, not loads that are still pending.
                if (m_FixedChannelSounds[channel] != null)
                {
                    return;
                }

                Asset asset = new Asset(packName, voiceName);
                asset.m_ExtenData = new AudioClipArg(channel, val);


                asset.AddLoadedCallBackFun(OnSoundClipHasLoaded);
                asset.StartLoad();
            }
            catch ( Exception error  )
            {
                return;
            }
        }

        /// <summary>
        /// Lowercases the name and plays it on the channel the caller names, replacing whatever
        /// that channel is playing. Errors are swallowed without logging.
        /// </summary>
        public void PlayPeiYin(string name,string chanel)
        {
            try
            {
                name = name.ToLower();
                float val = MainMonoBehaviour.s_CommonSaveFile.GetFloat("SoundPyVal");   
                string packName = "soundpeiyin/" + name;

                if (!Util.CheckHasDataFile(packName))
                {
                    LogUtil.Log("PlayPeiYin Has No File " + name);
                    return;
                }

                Asset asset = new Asset(packName, name);
                asset.m_ExtenData = new AudioClipArg(chanel, val);
                asset.AddLoadedCallBackFun(OnSoundClipHasLoaded);
                asset.StartLoad();
            }
            catch (System.Exception error)
            {
                return;
            }
        }

        public void PlayGuideDubbing(string name)
        {
            try
            {
                // An empty name does nothing; a null name throws, and the catch below logs it.
                if (name.Length < 1)
                {
                    return;
                }
                name = name.ToLower();
                float val = MainMonoBehaviour.s_CommonSaveFile.GetFloat("SoundPyVal");

                if (UseDubbingSoundSinglePack)
                {
                    if (!Util.CheckHasDataFile("soundguide/" + name))
                    {
                        LogUtil.Log("PlayGuideDubbing Has No File " + name);
                        return;
                    }
                    LogUtil.Log("PlayGuideDubbing  " + name);

                    Asset asset = new Asset("soundguide/" + name, name);
                    asset.m_ExtenData = new AudioClipArg(ESoundPlayChannel.Guide.ToString(), val);
                    asset.AddLoadedCallBackFun(OnSoundClipHasLoaded);
                    asset.StartLoad();
                }
                else
                {
                    Asset asset = AssetMgr.Instance().GetAsset("soundsguide", name);
                    if (asset != null)
                    {
                        AudioClip clip = (AudioClip)asset.GetObjectByName(name);
                        PlayClipInChannel(clip, ESoundPlayChannel.Guide.ToString(), val);
                    }
                    else
                    {
                        LogUtil.Log("No SoundPack   = " + name);
                    }
                }
            }
            catch (System.Exception error)
            {
                LogUtil.Log("play Error name = " + name);
            }
        }

        /// <summary>
        /// Does nothing when effects are muted or the "soundsefts" pack has no such asset. Without
        /// a channel the effect plays independently; with one it is dropped while that channel is
        /// busy, because isReplace is passed as false.
        /// </summary>
        public void PlayEffect(string name,ESoundPlayChannel chanel = ESoundPlayChannel.None)
        {
            if (IsSetSoundEftMute())
            {
                return;
            }
            Asset asset = AssetMgr.Instance().GetAsset("soundsefts", name);
            if (asset != null)
            {
                AudioClip clip = (AudioClip)asset.GetObjectByName(name);

                if (chanel == ESoundPlayChannel.None)
                {
                    PlayEftAudioClip(clip);
                }
                else
                {
                    PlayClipInChannel(clip, chanel.ToString(), GetSoundEftVal(),false,false);
                }
            }
        }

        /// <summary>
        /// Creates one untracked player per call at the saved effect volume; Update destroys it
        /// once it stops playing.
        /// </summary>
        public void PlayEftAudioClip(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }

            GameObject player = new GameObject();
            player.transform.SetParent(transform);
            AudioSource player2Audio = player.AddComponent<AudioSource>();
            player2Audio.clip = clip;
            player2Audio.volume = GetSoundEftVal();
            player2Audio.rolloffMode = AudioRolloffMode.Linear;
            player2Audio.Play();

            m_SoundEftsList.Add( player2Audio );
        }
    }
}
