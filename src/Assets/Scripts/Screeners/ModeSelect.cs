/*
 * Dialog that returns the chosen game mode as an int through RequestDialog's result. Start ticks
 * the box matching the profile's game type, with Wings shown as expert and regular as the
 * fallback. It then wires the three boxes as radio buttons that recompute result on every click,
 * and OK closes the dialog. The profile itself is not written here.
 */
using System.Xml.Serialization;
using UnityEngine;

public class ModeSelect : RequestDialog<int> 
{
    [SerializeField] private CheckBox m_checkBoxRegular;
    [SerializeField] private CheckBox m_checkBoxExpert;
    [SerializeField] private CheckBox m_checkBoxHardcore;

    [SerializeField] private Button m_buttonOK;

//** Functions: Screen
    public override void Start()
    {
        base.Start();
       
        if (Profiles.current.options.gameType == (int)ProfileOptions.GameType.Normal)
        {
            m_checkBoxRegular.Value = true;
        }
        else if (Profiles.current.options.gameType == (int)ProfileOptions.GameType.Hardcore)
        {
            m_checkBoxHardcore.Value = true;
        }
        else if (Profiles.current.options.gameType == (int)ProfileOptions.GameType.Wings)
        {
            m_checkBoxExpert.Value = true;
        }
        else
        {
            m_checkBoxRegular.Value = true;
        }

        // The clicked box is forced on, so clicking a ticked box does not clear it; the other
        // boxes are cleared and result is rebuilt from the box states.
        m_checkBoxRegular.onChange += (a) => 
        {
            m_checkBoxRegular.Value = true;
            m_checkBoxHardcore.Value = !m_checkBoxRegular.Value;
            m_checkBoxExpert.Value = !m_checkBoxRegular.Value;
            result = GetResult();
        };

        m_checkBoxHardcore.onChange += (a) => 
        {
            m_checkBoxHardcore.Value = true;
            m_checkBoxRegular.Value = !m_checkBoxHardcore.Value;
            m_checkBoxExpert.Value = !m_checkBoxHardcore.Value;
            result = GetResult();
        };

        m_checkBoxExpert.onChange += (a) => 
        {
            m_checkBoxExpert.Value = true;
            m_checkBoxRegular.Value = !m_checkBoxExpert.Value;
            m_checkBoxHardcore.Value = !m_checkBoxExpert.Value;
            result = GetResult();
        };

        m_buttonOK.onMouseClick += (ok) => 
        {
            Close();
        };
    }

    /// <summary>
    /// Checks the boxes in the order regular, hardcore, expert and returns the game type of the
    /// first ticked one, or -1 when none is ticked.
    /// </summary>
    int GetResult()
    {
        if (m_checkBoxRegular.Value) 
        {
            return (int)ProfileOptions.GameType.Normal;
        } 
        else if (m_checkBoxHardcore.Value) 
        {
            return (int)ProfileOptions.GameType.Hardcore;
        } 
        else if (m_checkBoxExpert.Value)        
        {
            return (int)ProfileOptions.GameType.Wings;
        }
        return -1;
    }

   public override void FadeIn(float to)
   {
       base.FadeIn(to);
   }

   public override void FadeOut()
   {
       base.FadeOut();
   }
}
