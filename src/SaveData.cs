/// <summary>
/// Serializable record of the player's saved progress, purchases, unlocks and settings.
/// </summary>
[System.Serializable]
class SaveData {
	public long coinsCollected;
	public float highScoreTimer;
	public string playerSprite;
	public bool[] unlockedSkins;
	public bool tutorialCompleted;
	public bool soundMuted;
	public bool adsRemoved;
	public bool shieldUnlocked;
	public bool invunerableDashUnlocked;
	public RateGameEnum rateGameState;
}
