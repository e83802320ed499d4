/*
 * Turns touch gestures into battle actions: tapping turrets or energy balls, and placing a chosen
 * turret on a 9 by 5 grid. A turret button calls PressedSomeTurret, which arms placement if the
 * turret is affordable; a tap on terrain or the end of a drag then places it. While dragging, a
 * copy of the turret image follows the touch and two guide lines mark the target cell.
 * deactivatePlacement clears all of this and refreshes the turret buttons, and GameController
 * calls it when the battle ends.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(IT_Gesture))]
public class GameInputManager : MonoBehaviour
{
    [SerializeField] Turret TurretToCreate;
    [SerializeField] Image Img;
    Image turretImg;
    [SerializeField] DBUnits DBUnitsScript;

    [SerializeField] private GameObject VerticalLine;
    [SerializeField] private GameObject HorizontalLine;
    private bool placingRequested;

    //test zone
    public TurretController testTurretTurretController;
    Color placable, notPlacable;

    //test zone

    void Start()
    {
        // The drag preview is a copy of Img placed on the first Canvas found and set as the last
        // sibling so it draws above the rest of the UI; it stays hidden until a placement drag
        // starts.
        turretImg = Instantiate<Image>(Img);
        notPlacable = new Color(1, .7f, .7f, .9f);
        placable = new Color(1, 1, 1, .9f);
        turretImg.color = placable;
        
        turretImg.gameObject.SetActive(false);
        Transform canvas = FindObjectOfType<Canvas>().transform;
        turretImg.transform.SetParent(canvas);
        turretImg.transform.SetAsLastSibling();
        turretImg.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    void Update()
    {
        
        
    }

    /// <summary>
    /// Every handler added here is removed in OnDisable, so a disabled manager receives no
    /// gestures.
    /// </summary>
    void OnEnable()
    {
        IT_Gesture.onShortTapE += OnShortTap;
        IT_Gesture.onMultiTapE += OnMultiTap;
        IT_Gesture.onLongTapE += OnLongTap;

        IT_Gesture.onDraggingStartE += OnDraggingStart;
        IT_Gesture.onDraggingE += OnDragging;
        IT_Gesture.onDraggingEndE += OnDraggingEnd;

        IT_Gesture.onSwipeE += OnSwipe;
        IT_Gesture.onDoubleTapE += OnDoubleTap;


    }

    void OnDisable()
    {
        IT_Gesture.onShortTapE -= OnShortTap;
        IT_Gesture.onMultiTapE -= OnMultiTap;
        IT_Gesture.onLongTapE -= OnLongTap;

        IT_Gesture.onDraggingStartE -= OnDraggingStart;
        IT_Gesture.onDraggingE -= OnDragging;
        IT_Gesture.onDraggingEndE -= OnDraggingEnd;

        IT_Gesture.onSwipeE -= OnSwipe;
        IT_Gesture.onDoubleTapE -= OnDoubleTap;
    }




    void OnMultiTap(Tap tap)
    {
        // Each finger of a multi-tap is handled as a separate short tap.
        foreach (Vector2 position in tap.positions)
            OnShortTap(position);
    }

    void OnShortTap(Vector2 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        Debug.DrawRay(ray.origin, ray.direction * 1000, Color.red);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity))
        {
            string tagObj = hit.collider.transform.tag;
            // Tapping a turret or an energy ball cancels any pending placement; a tap on terrain
            // only matters while placement is armed.
            switch (tagObj)
            {
                case ("Terrain"):
                    if (placingRequested)
                        TryToPlace(pos);
                    break;
                case ("Turret"):
                    TurretController turretController = hit.collider.gameObject.GetComponent<TurretController>();
                    if (turretController != null)
                        turretController.TurretTapped();
                    deactivatePlacement();
                    break;
                case ("EnergyBall"):
                    EnergyBall energyBall = hit.collider.gameObject.GetComponent<EnergyBall>();
                    if (energyBall != null)
                        energyBall.Tapped();
                    deactivatePlacement();
                    break;

            }
        }
    }

    public void AssignObjectToDrag1(GameObject obj)
    {
        
    }

    void OnLongTap(Tap tap)
    {
    }

    void OnDoubleTap(Vector2 pos)
    {
    }

    void OnDraggingStart(DragInfo dragInfo)
    {


        if (placingRequested && TurretToCreate != null)
            {
                turretImg.gameObject.SetActive(true);
                // The preview shows the sprite that the turret's unit declares in its UnitStats.
                turretImg.sprite = TurretToCreate.unitObj.GetComponent<UnitStats>().turretImg;
                OnDragging(dragInfo);
            }
       
    }

    void OnDragging(DragInfo dragInfo)
    {
        if (placingRequested)
        {
            Ray ray = Camera.main.ScreenPointToRay(dragInfo.pos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                turretImg.color = placable;
                float hitPointX = hit.point.x;
                float hitPointZ = hit.point.z;
                // The image follows the world hit point projected back to screen space, so it sits
                // on the board under the finger.
                turretImg.transform.position = Camera.main.WorldToScreenPoint(new Vector3(hitPointX, 0.05f, hitPointZ));
                // Grid bounds in world space are x from -9.5 to -0.5 and z from 0 to 4.5. The guide
                // lines snap to a cell; for example, x = -3.2 becomes (int)(-3.7) = -3, since the
                // cast truncates toward zero.
                if (hit.collider.transform.tag == "Terrain" && hitPointX < -0.5 && hitPointX > -9.5 && hitPointZ >= 0 && hitPointZ < 4.5)
                {
                    VerticalLine.SetActive(true);
                    HorizontalLine.SetActive(true);
                    VerticalLine.transform.position = new Vector3((int)(hitPointX - 0.5f), 0.05f, 2);
                    HorizontalLine.transform.position = new Vector3(-5, 0.05f, (int)(hitPointZ + 0.5f));
                    // Returning here keeps the placable tint; every other path falls through to
                    // the not-placable tint and hides the guide lines.
                    return;
                }
            }
        }

        turretImg.color = notPlacable;
        VerticalLine.SetActive(false);
        HorizontalLine.SetActive(false);
    }

    private bool checkTurretPossibility(Turret t)
    {
        // Pressing the turret that is already armed fails this check, so PressedSomeTurret disarms
        // it and the button works as a toggle.
        if (TurretToCreate == t) return false;

        // Energy is only checked here; it is deducted later in PlaceTurret.
        if (t.price > GameController.Instance.Energy)
            return false;


        return true;
    }

    bool TryToPlace(Vector2 pos)
    {

        if (placingRequested)
        {
            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                if (hit.collider.transform.tag == "Terrain")
                {
                    PlaceTurret(hit);
                }
        }

        return false;

    }


    private void PlaceTurret(RaycastHit hit)
    {
        // Snaps the hit to a cell: x is truncated toward zero after subtracting 0.5, and z is
        // rounded to the nearest integer, so a hit at (-3.2, 2.6) gives cell (-3, 3). Cells
        // outside x -9..-1 or z 0..4 are ignored, and placement stays armed.
        int cellX = (int)(hit.point.x - .5f);
        int cellZ = Mathf.FloorToInt(hit.point.z + .5f);
        if (cellX < -0 & cellX > -10 && cellZ >= 0 && cellZ < 5)
        {
            SoundControl.Instance.PlayBattleSounds(SoundsType.SetTurretOnFieldSound);
            DBUnitsScript.PlacingNewTurret(TurretToCreate, new Vector3(cellX, 0, cellZ));
            // The price is spent after the turret is placed, and the Energy setter then redraws
            // the buttons.
            GameController.Instance.ReceivedEnergyInfo((-1) * TurretToCreate.price);

            deactivatePlacement();
        }
    }

    public void deactivatePlacement()
    {
        turretImg.gameObject.SetActive(false);
        VerticalLine.SetActive(false);
        HorizontalLine.SetActive(false);
        TurretToCreate = null;
        placingRequested = false;
        GameController.Instance.UpdateButtons();

    }

    void OnDraggingEnd(DragInfo dragInfo)
    {
        // A drag always ends placement, whether or not a turret was placed.
        TryToPlace(dragInfo.pos);
        deactivatePlacement();
    }

    void OnSwipe(SwipeInfo sw)
    {
    }

    void SwipeDirection(string dir)
    {
        print(dir);

    }

    void OnSwipeEnd()
    {
    }

    /// <summary>
    /// Buttons are refreshed first; the return value tells whether placement is now armed for this
    /// turret.
    /// </summary>
    public bool PressedSomeTurret(Turret turret)
    {
        GameController.Instance.UpdateButtons();
        if (checkTurretPossibility(turret))
        {
            placingRequested = true;
            TurretToCreate = turret;
            return true;
        }
        else
        {
            TurretToCreate = null;
            placingRequested = false;
            return false;
        }

    }

}
