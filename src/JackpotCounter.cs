using UnityEngine;

/// <summary>
/// A progressive jackpot counter shown on a theme card; registered with JackpotCounterManager
/// under its jackpot key.
/// </summary>
public class JackpotCounter : MonoBehaviour
{
    public TextBoxProxy _text;

    public void SetAmount(double amount)
    {
        if (_text != null)
        {
            _text.text = amount.ToString("N0");
        }
    }
}
