using UnityEngine;

/// <summary>
/// Preview snake of the menu and the skin popups: its cubes take the shown skin's mesh and
/// material.
/// </summary>
public class ChooseSkin : MonoBehaviour
{
    public MeshRenderer[] cubeRenderers;

    public void SetSnake(SkinController skin)
    {
        for (int i = 0; i < cubeRenderers.Length; i++)
        {
            cubeRenderers[i].GetComponent<MeshFilter>().mesh = skin.cubeMesh;
            cubeRenderers[i].material = skin.properties.snakeMaterial;
        }
    }
}
