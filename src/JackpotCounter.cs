using UnityEngine;

/// <summary>
/// A progressive jackpot counter shown on a theme card; registered with JackpotCounterManager
/// under its jackpot key.
/// </summary>
public class JackpotCounter : MonoBehaviour
{
    public TextBoxProxy _text;
    public double _amount;

    public void SetAmount(double amount)
    {
        _amount = amount;
        if (_text != null)
        {
            _text.text = amount.ToString("N0");
        }
    }
}
