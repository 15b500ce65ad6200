using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace telrano.ludum34
{
    /// <summary>
    /// The game's screens. Each shows its panel; currentScreen says which one is up. On the Igor
    /// dialogue the next button press makes the crowd react and sends the camera to the credits.
    /// </summary>
    public class UI : MonoBehaviour
    {
        public enum Screen { none, inGame, pause, dead, igorDialogue, ending }

        public static UI Instance { get; private set; }

        public GameObject inGamePanel;
        public GameObject pausePanel;
        public GameObject deadPanel;
        public GameObject igorDialoguePanel;
        public GameObject endingPanel;
        public GameObject blackPanel;
        public GameObject tutorialJumpPanel;
        public GameObject tutorialDashPanel;
        public GameObject tutorialChangeDirectionPanel;
        public Text personsNumberText;

        public Screen currentScreen { get; private set; }

        private Screen screenBeforePause;
        private bool igorAnswered;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // Read as Control reads its restart and unpause presses.
            if (currentScreen == Screen.igorDialogue && !igorAnswered && ReInput.players.GetPlayer(0).GetAnyButtonDown())
            {
                igorAnswered = true;
                Reference.control.DoSetOh();
                Reference.endingSCP.CameraToCredits();
            }
        }

        private void Show(Screen screen, GameObject panel)
        {
            currentScreen = screen;
            panel.SetActive(true);
        }

        public static void ShowInGame()
        {
            Instance.Show(Screen.inGame, Instance.inGamePanel);
        }

        /// <summary>Hides the HUD; the screen that is up stays up.</summary>
        public static void HideInGame()
        {
            Instance.inGamePanel.SetActive(false);
        }

        public static void ShowDead()
        {
            Instance.Show(Screen.dead, Instance.deadPanel);
        }

        public static void ShowIgorDialogue()
        {
            Instance.Show(Screen.igorDialogue, Instance.igorDialoguePanel);
        }

        public static void ShowEnding()
        {
            Instance.igorDialoguePanel.SetActive(false);
            Instance.Show(Screen.ending, Instance.endingPanel);
        }

        public static void DoAlphaToBlack()
        {
            Instance.blackPanel.SetActive(true);
        }

        public static void UpdatePersonsNumber(int number)
        {
            Instance.personsNumberText.text = number.ToString();
        }

        /// <summary>Shows the hint of the step, none hides them all.</summary>
        public static void SetTutorialStep(PlayerInput.TutorialStep step)
        {
            Instance.tutorialJumpPanel.SetActive(step == PlayerInput.TutorialStep.jump);
            Instance.tutorialDashPanel.SetActive(step == PlayerInput.TutorialStep.dash);
            Instance.tutorialChangeDirectionPanel.SetActive(step == PlayerInput.TutorialStep.changeDirection);
        }

        public void PauseGame()
        {
            screenBeforePause = currentScreen;
            Show(Screen.pause, pausePanel);
        }

        public void UnPauseGame()
        {
            pausePanel.SetActive(false);
            currentScreen = screenBeforePause;
        }
    }
}
