/*
 * Shows the head, body or tail pieces on one worm segment, choosing the mesh set that matches the
 * current worm type and tinting it with that worm's colour. GAME_MANAGER calls setHead, setBody or
 * setTail as it builds the worm, and calls ChangeTail on the old tail when a segment is added. The
 * type and colour are read through the static manager, so currentWorm must be set first. The
 * longing and spike types also set spin, which Update uses to turn the body.
 */
using UnityEngine;

public class GAME_SEGMENT : MonoBehaviour
{
    /// <summary>
    /// Child that Update spins about its local z axis when spin is set.
    /// </summary>
    public Transform body;
    /// <summary>
    /// Pieces are chosen by type: j_ with juvinile, l_ with longing, s_ with spike.
    /// </summary>
    public GameObject j_head;
    public GameObject j_body;
    public GameObject j_tail;
    public GameObject l_head;
    public GameObject l_body;
    public GameObject l_tail;
    public GameObject s_head;
    public GameObject s_body;
    public GameObject s_tail;

    public bool spin;

    /// <summary>
    /// Each type is checked separately, and pieces enabled earlier stay on. On a one-segment worm,
    /// StartGame calls setHead and then setTail, so both show.
    /// </summary>
    public void setHead()
    {
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.juvinile)
        {
            j_head.SetActive(true);
            j_head.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.longing)
        {
            spin = true;
            l_head.SetActive(true);
            l_head.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.spike)
        {
            spin = true;
            s_head.SetActive(true);
            s_head.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
    }

    public void setBody()
    {
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.juvinile)
        {
            j_body.SetActive(true);
            j_body.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.longing)
        {
            spin = true;
            l_body.SetActive(true);
            l_body.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.spike)
        {
            spin = true;
            s_body.SetActive(true);
            s_body.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
    }

    public void setTail()
    {
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.juvinile)
        {
            j_tail.SetActive(true);
            j_tail.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.longing)
        {
            spin = true;
            l_tail.SetActive(true);
            l_tail.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);

        }
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.spike)
        {
            spin = true;
            s_tail.SetActive(true);
            s_tail.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }
    }
    /// <summary>
    /// Enables the body piece and hides the tail piece, so the former tail looks like a middle
    /// segment before the new tail is attached behind it.
    /// </summary>
    public void ChangeTail()
    {
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.juvinile)
        {
            j_body.SetActive(true);
            j_tail.SetActive(false);
            j_body.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);
        }

        if (GAME_MANAGER.manager.currentWorm.myType == wormType.longing)
        {
            spin = true;
            l_body.SetActive(true);
            l_tail.SetActive(false);
            l_body.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);

        }
        if (GAME_MANAGER.manager.currentWorm.myType == wormType.spike)
        {
            spin = true;
            s_body.SetActive(true);
            s_tail.SetActive(false);
            s_body.GetComponent<MeshRenderer>().material.SetColor("_COL", GAME_MANAGER.manager.currentWorm.col);

        }
    }

    private void Update()
    {
        if (spin == true)
        {
            // Turns at 100 degrees a second regardless of frame rate.
            body.Rotate(0, 0, 100 * Time.deltaTime);
        }
    }
}
