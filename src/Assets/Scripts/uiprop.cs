/*
 * Controls one property row in the editor UI and forwards its button clicks to loaders and the
 * block editor. getcolor saves the current color and opens a picker. Changes update col, a
 * committed change also notifies the props component four parents up, and cancel restores the
 * saved color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using SixThreeZero.UI;
public class uiprop : MonoBehaviour
{
public Text title;
public InputField[] IFs;
public Toggle[] TGs;
public Image[] IMs;

public Color32 col;
Color32 saveColor;


 public static GameObject activeo;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnColorChanged(Color32 c)
    {
        col = c;

      props p= transform.parent.parent.parent.parent.GetComponent<props>();
       p.oncolorchange(c,IMs[0]);


 
    
    }
    public void OnColorChange(Color32 c)
    {
        col = c;

  
    }

    public void OnColorCancel()
    {
        col = saveColor;
    }

    public void getcolor(){
    saveColor=col; UI_ColorPicker.Display(saveColor,true,false,OnColorChanged,OnColorChange,OnColorCancel);}


public void onbutton()
{
 subgeometrycustom.loadgeometry();
} 

public void onbutton2()
{
 // Records the clicked button in the static activeo before opening the vignette loader.
 activeo=EventSystem.current.currentSelectedGameObject;
 subbasicbody.loadvignette();
} 


public void onbutton3()
{
 scratchinterface.edit();
} 

}
