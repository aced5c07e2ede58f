/*
 * Test scene script that connects UI controls to the Audio system: Start initializes Audio before
 * registering listeners. The toggle mutes or unmutes the SFX group, one button stops all sounds,
 * and the other starts menu music plus tagged jungle ambience.
 */
using EltaDex;
using UnityEngine;
using UnityEngine.UI;

public class AudioTest : MonoBehaviour {

	public Toggle muteToggle;
	public Button stopAll;
	public Button playAll;

	void Start ()
	{
		// init on first scene load
		Audio.Init();

        muteToggle.onValueChanged.AddListener((muted) => 
		{
	        if (muted) Audio.MuteGroup("SFX");
			else Audio.UnMuteGroup("SFX");
        });

		stopAll.onClick.AddListener(() =>
        {
			Audio.StopAll();
        });

		playAll.onClick.AddListener(() =>
        {
			PlaySoundscape();
        });
	}

    void PlaySoundscape()
    {
        Audio.Play(SoundID.MUSIC_MAINMENU);
        // The tag lets other code find this ambience loop by name.
        Audio.Play(SoundID.JUNGLE_AMB).Tag("race_ambience");
    }

    public void PickStar()
    {
        Audio.Play(SoundID.MINE_EXPLOSION);
    }

    public void UseUltimate()
    {
        Audio.Play(SoundID.USE_ULTIMATE_WEAPON);
    }
}
