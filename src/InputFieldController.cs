/*
 * Caches the InputField on the same object and holds a helper that finds where two strings first
 * differ.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldController : MonoBehaviour {

    private InputField _input;
    public Vector2 CaretPivot = new Vector2(0.5f, 0.5f);

    private string _prevText = string.Empty;
    private string _nowText = string.Empty;

    private int _startSelection;
    private int _endSelection;
    private string cursorChar=string.Empty;


    private int maxStringLength=24;
    private bool alreadyFixed;

    private float m_TimeStamp;
    private bool cursor;

    // Use this for initialization
    void Start () {
        _input = GetComponent<InputField>();
    }
	
	// Update is called once per frame
	void Update () {
    }



    /// <summary>
    /// Returns the index of the first differing character, or the shorter length when one string is
    /// a prefix: "abc" against "abxd" gives 2, and "ab" against "abc" also gives 2.
    /// </summary>
    private int GetPosition(string text1, string text2)
    {
        for (int i = 0; i < Mathf.Min(text1.Length, text2.Length); i++)
        {
            if (text1[i] != text2[i])
            {
                return i;
            }
        }
        return Mathf.Min(text1.Length, text2.Length);
    }
}
