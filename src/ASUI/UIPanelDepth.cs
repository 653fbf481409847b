/*
 * On start, sets this object's UIPanel depth to the depth of the panel found from its parent plus
 * Depth; without such a panel nothing changes.
 */
using UnityEngine;


namespace ASUI
{
    public class UIPanelDepth : MonoBehaviour
    {

        public int Depth = 1;

        private void Start()
        {

            UIPanel parentUIPanel = UIPanel.Find(transform.parent, true, gameObject.layer);
            if (parentUIPanel != null)
            {

                GetComponent<UIPanel>().depth = parentUIPanel.depth + Depth;
            }


        }
    }

}
