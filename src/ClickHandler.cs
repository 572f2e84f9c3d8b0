/*
 * Sends OnClick to this object's scripts when a press and its release both land on its collider.
 */
using UnityEngine;

public class ClickHandler : MonoBehaviour{

    void OnMouseUpAsButton(){
        SendMessage("OnClick");
    }//OnMouseUpAsButton

}//class ClickHandler
