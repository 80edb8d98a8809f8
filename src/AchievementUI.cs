/*
 * Inspector-editable pair of an achievement row and its checkmark image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class AchievementUI
{
    public GameObject rowObject;
    public Image checkmarkImage;

}
