/*
 * Editor tool that swaps TextMeshPro UI text for legacy UI Text under chosen roots, run from the
 * component's ConvertAll context menu. ConvertAll gathers every TextMeshProUGUI below
 * replacementRoots, including inactive ones, and skips those whose GameObject name contains any
 * ignore string. It hands each remaining one to ConvertTMPToUIText, which copies text, size,
 * auto-size range, alignment, colour and raycast flag onto a new Text that uses replacementFont.
 */
using TMPro;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// This script has to be on the UI object in the scene that should be modified.
/// Then run ConvertAll in the Editor.
/// </summary>
public class TMPToUI : MonoBehaviour
{
    [SerializeField]
    private GameObject[] replacementRoots = default(GameObject[]);
    [SerializeField]
    private Font replacementFont = default(Font);
    [SerializeField]
    private string[] objectNamesToIgnore = default(string[]);
    
    [ContextMenu("ConvertAll")]
    void ConvertAll()
    {
        var allTMPs = replacementRoots.SelectMany(s => s.GetComponentsInChildren<TextMeshProUGUI>(true)).ToList();
        for (int i = allTMPs.Count - 1; i >= 0; i--)
        {
            // An object is skipped if its name contains any of the ignore strings as a substring,
            // not only on an exact match.
            if (objectNamesToIgnore.Any(str => allTMPs[i].gameObject.name.Contains(str)))
            {
                continue;
            }
            ConvertTMPToUIText(allTMPs[i]);
        }
    }

    void ConvertTMPToUIText(TextMeshProUGUI proText)
    {
        // Save TextMeshPro component variables
        string characters = proText.text;
        float fontSize = proText.fontSize;
        bool enableRichText = proText.richText;
        TextAnchor textAlignment = ConvertTextAligmentOptionToTextAnchor(proText.alignment);
        bool bestFit = proText.enableAutoSizing;
        float minSize = proText.fontSizeMin;
        float maxSize = proText.fontSizeMax;
        Color c = proText.color;
        bool raycast = proText.raycastTarget;
        GameObject textObject = proText.gameObject;

        // Remove TextMeshPro component and add regular text
        DestroyImmediate(proText);
        var newText = textObject.AddComponent<Text>();

        // Set regular text component variables
        newText.text = characters;
        newText.font = replacementFont;
        // Sizes are rounded to whole numbers, so 13.6 becomes 14.
        newText.fontSize = Mathf.RoundToInt(fontSize);
        // Line spacing is not copied and is always set to 1.
        newText.lineSpacing = 1;
        newText.supportRichText = enableRichText;
        newText.alignment = textAlignment;
        newText.resizeTextForBestFit = bestFit;
        newText.resizeTextMinSize = Mathf.RoundToInt(minSize);
        newText.resizeTextMaxSize = Mathf.RoundToInt(maxSize);
        newText.color = c;
        newText.raycastTarget = raycast;
    }

    /// <summary>
    /// Justified variants map to their centred anchor. Any option not listed, such as plain Center
    /// or Left, falls back to MiddleCenter.
    /// </summary>
    TextAnchor ConvertTextAligmentOptionToTextAnchor(TextAlignmentOptions option)
    {
        switch (option)
        {
            case TextAlignmentOptions.TopLeft:
                return TextAnchor.UpperLeft;

            case TextAlignmentOptions.TopRight:
                return TextAnchor.UpperRight;

            case TextAlignmentOptions.Top:
            case TextAlignmentOptions.TopJustified:
                return TextAnchor.UpperCenter;

            case TextAlignmentOptions.BottomLeft:
                return TextAnchor.LowerLeft;

            case TextAlignmentOptions.BottomRight:
                return TextAnchor.LowerRight;

            case TextAlignmentOptions.Bottom:
            case TextAlignmentOptions.BottomJustified:
                return TextAnchor.LowerCenter;

            case TextAlignmentOptions.MidlineLeft:
                return TextAnchor.MiddleLeft;

            case TextAlignmentOptions.MidlineRight:
                return TextAnchor.MiddleRight;

            case TextAlignmentOptions.Midline:
            case TextAlignmentOptions.MidlineJustified:
                return TextAnchor.MiddleCenter;
        }

        return TextAnchor.MiddleCenter;
    }
}
