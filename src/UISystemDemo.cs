using UnityEngine;

public class UISystemDemo : MonoBehaviour
{


    private float time;

    private int m_Count;

    // Use this for initialization
    void Start()
    {
        UISystem.Initialise();

    
        // Adding Stats_Background, the full screen background
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Stats_Background"));

        // Adding Stats_ButtonAdd my UIControl_Button, this is a + button to add stats
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Stats_ButtonAdd"));

        // Adding MenuBar_MainMenuButton, this is the navbar to go back to the main menu
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("MenuBar_MainMenuButton"));

        // Adding Heart_LevelText my UIControl_TextWithBackground, this is the texture/text showing the heart exp/level
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Heart_LevelText"));

        // Adding Demo_Checkbox my UIControl_Checkbox, this tells us how to count the text
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Demo_Checkbox"));

        // Update calls Clicked on this every frame, so the control must be a UIControl_Button; the
        // as cast yields null otherwise.
        m_AddButton = UISystem.GetControlByName("Stats_ButtonAdd") as UIControl_Button;

        // Sized once in Start to the screen at that moment; later resolution changes are not
        // applied here.
        UISystem.GetControlByName("Stats_Background").SetDimensions(new Rect(0, 0, Screen.width, Screen.height));

    }

    // Update is called once per frame
    void Update()
    {
        // Checking if the add button was clicked
        if(m_AddButton.Clicked())
        {
            UIControl_TextWithBackground textElement = UISystem.GetControlByName("Heart_LevelText") as UIControl_TextWithBackground;
            UIControl_Checkbox countType = UISystem.GetControlByName("Demo_Checkbox") as UIControl_Checkbox;

            // Checking if the checkbox is checked, if it is checked we do something else
            if(countType != null && countType.IsChecked())
            {
                // m_Count starts at 0, so doubling keeps it 0 until one increment; 3 becomes 6.
                // Past int.MaxValue it wraps negative.
                m_Count *= 2;
            }
            else
            {
                m_Count++;
            }

            // Updating the text on the heart ui element
            textElement.SetText("" + m_Count);
        }

        // Update timer and UI System
        time += Time.deltaTime;
        UISystem.Update();


    }

    private UIControl_Button m_AddButton;

}
