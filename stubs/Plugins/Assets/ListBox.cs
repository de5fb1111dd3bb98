// Stand-in for ListBox of Orbcreation's list box asset (a drop-down list for uGUI, outside Unity): a MonoBehaviour keeping its
// options and the selected one; only the members the game calls, and SelectOption for a player's tap on an option line.
// Selecting from code (SetSelectedIndex, SetValue) raises nothing; a tap raises onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListBox : MonoBehaviour
{
    [Serializable]
    public class Option
    {
        public int value;
        public string title;
        public Sprite sprite;

        public Option()
        {
        }

        public Option(int value, string title, Sprite sprite = null)
        {
            this.value = value;
            this.title = title;
            this.sprite = sprite;
        }
    }

    public delegate void ValueChangedDelegate(ListBox listBox);

    // The options, in the order shown; a scene may set them (e.g. languages with their flags), or the code by SetOptions.
    public List<Option> options = new List<Option>();

    // The list box's title; shows the selected option's title when changeTitleToSelectedOption is on.
    public Text titleText;

    public bool changeTitleToSelectedOption;

    public ValueChangedDelegate onValueChanged;

    private int _selectedIndex = -1;

    // The selected option's value, or -1 when none is selected.
    public int valueInt
    {
        get { return Selected == null ? -1 : Selected.value; }
    }

    // The selected option's sprite, or null.
    public Sprite valueSprite
    {
        get { return Selected == null ? null : Selected.sprite; }
    }

    private Option Selected
    {
        get { return _selectedIndex >= 0 && _selectedIndex < options.Count ? options[_selectedIndex] : null; }
    }

    // Options with the titles, valued 0, 1, 2 ...
    public void SetOptions(string[] titles)
    {
        var values = new int[titles.Length];
        for (var i = 0; i < values.Length; i++)
        {
            values[i] = i;
        }
        SetOptions(values, titles);
    }

    public void SetOptions(int[] values, string[] titles)
    {
        options = new List<Option>();
        for (var i = 0; i < titles.Length; i++)
        {
            options.Add(new Option(values[i], titles[i]));
        }
        SetSelectedIndex(-1);
    }

    public int GetSelectedIndex()
    {
        return Selected == null ? -1 : _selectedIndex;
    }

    public void SetSelectedIndex(int index)
    {
        _selectedIndex = index >= 0 && index < options.Count ? index : -1;
        ShowTitle();
    }

    // Selects the option with that value (none when no option has it).
    public void SetValue(int value)
    {
        SetSelectedIndex(options.FindIndex(o => o.value == value));
    }

    // Removes every option.
    public void Reset()
    {
        options = new List<Option>();
        SetSelectedIndex(-1);
    }

    // What a player's tap on the option line at that index does: selects it and raises onValueChanged.
    public void SelectOption(int index)
    {
        if (index < 0 || index >= options.Count)
        {
            return;
        }
        SetSelectedIndex(index);
        if (onValueChanged != null)
        {
            onValueChanged(this);
        }
    }

    private void ShowTitle()
    {
        if (changeTitleToSelectedOption && titleText != null)
        {
            titleText.text = Selected == null ? string.Empty : Selected.title;
        }
    }
}
