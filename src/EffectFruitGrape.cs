using Assets.Scripts.Logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The colour a cube face painted, shown on the tapped cell for a short while.
/// </summary>
public class EffectFruitGrape : MonoBehaviour
{
    public void Play(SelectGrid grid, Assets.Scripts.panel.MainPanel.MainPanel mainPanel)
    {
        GetComponent<Image>().sprite = mainPanel.GetSpriteWithColor(grid.GetColor());
        transform.localPosition = mainPanel.GetGridObj(grid.GetGridIndex()).transform.localPosition;
        Destroy(gameObject, 0.5f);
    }
}
