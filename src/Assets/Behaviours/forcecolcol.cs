using UnityEngine;

// couleur imposée à un objet pour les capteurs de couleur (processsensor), à la place de celle de son matériau
public class forcecolcol : MonoBehaviour
{
    public Color32 col = new Color32(0, 0, 0, 255);
}
