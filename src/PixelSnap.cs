/*
 * Rounds the object's world position to the nearest screen pixel of the main orthographic camera
 * at start and whenever it moves. After a move it also sends OnPixelSnap to the object and its
 * children.
 */
using UnityEngine;

public class PixelSnap : MonoBehaviour {
  //=============== PUBLIC FUNCTIONS ==============//

  public void SnapToPixel() {
    Vector3 pos = transform.position;
    // The orthographic size is half the view height; e.g. a 600-pixel-high screen with size 5
    // gives 60 pixels per unit.
    float pixelsPerUnit = Screen.height / (Camera.main.orthographicSize*2f);

    // Snap to nearest pixel
    float xFloor = Mathf.Floor(pos.x*pixelsPerUnit) / pixelsPerUnit;
    float xCeil = Mathf.Ceil(pos.x*pixelsPerUnit) / pixelsPerUnit;
    float yFloor = Mathf.Floor(pos.y*pixelsPerUnit) / pixelsPerUnit;
    float yCeil = Mathf.Ceil(pos.y*pixelsPerUnit) / pixelsPerUnit;

    // Ties go to the floor; e.g. at 60 per unit, x 0.105 lies between 0.1 and 0.1167 and snaps to
    // 0.1.
    pos.x = (xCeil - pos.x) < (pos.x - xFloor) ? xCeil : xFloor;
    pos.y = (yCeil - pos.y) < (pos.y - yFloor) ? yCeil : yFloor;

    transform.position = pos;
  }

  //=============== INTERNAL FUNCTIONS ==============//

  void Start() {
    SnapToPixel();
  }

  void LateUpdate() {
    if (transform.position != lastPosition) {
      SnapToPixel();
      // Storing the snapped position keeps the snap itself from triggering another pass next
      // frame.
      lastPosition = transform.position;
      BroadcastMessage("OnPixelSnap", SendMessageOptions.DontRequireReceiver);
    }
  }

  private Vector3 lastPosition = Vector3.zero;
}
