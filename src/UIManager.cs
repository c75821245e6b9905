using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game texts and panels, and the character chosen for the next round.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    public CharacterType selectedCharacterType;

    public Text scoreText;
    public Text lifePowerText;
    public Text attackPowerText;
    public Text skillPowerText;
    public Text specialPowerText;

    public GameObject inGamePanel;
    public GameObject endPanel;

    /// <summary>
    /// Character, seconds survived, rank, food, eggs, sperm, score and best score, in that order.
    /// </summary>
    public Text[] endPanelTexts;

    protected void Awake()
    {
        Instance = this;
    }

    public void setScoreText(int score) {
        scoreText.text = score.ToString();
    }

    public void setLifePowerText(float life) {
        lifePowerText.text = life.ToString();
    }

    public void setAttackPowerText(float attack) {
        attackPowerText.text = attack.ToString();
    }

    public void setSkillPowerText(float skill) {
        skillPowerText.text = skill.ToString();
    }

    public void setSpecialPowerText(int specialPower) {
        specialPowerText.text = specialPower.ToString();
    }

    /// <summary>
    /// Shows the in-game panel and hides the end panel, or the other way round.
    /// </summary>
    public void SetInGamePanel(bool show) {
        inGamePanel.SetActive(show);
        endPanel.SetActive(!show);
    }

    public void FillEndPanel(params string[] values) {
        for (int i = 0; i < endPanelTexts.Length; i++) {
            endPanelTexts[i].text = values[i];
        }
        endPanel.SetActive(true);
    }
}
