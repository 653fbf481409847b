/*
 * Points a follow arrow from the PC toward a target, on screen: Update takes the world direction
 * from the PC to the target and turns it into a screen direction with the main camera. It then
 * rotates the arrow along it and places it radius units out that way, so radius 100 and direction
 * (0,1) give offset2 (0,100,0).
 */
using UnityEngine;

/// <summary>
/// 队长跟随箭头
/// </summary>
public class LeaderArrow2 : LeaderArrow {
	
	/// <summary>
	/// 箭头
	/// </summary>
	public GameObject arrow;
	
	public WorldToScreenTrans worldToScreenTrans;
	public int radius = 100;

    public override Transform PC 
    {
        get
        {
            return _PC;
        }
        set
        {
            // The same transform is handed to worldToScreenTrans, so both follow one object.
            worldToScreenTrans.trans = value;
            _PC = value;
        }
    }

    public override void Update()
    {
        if (PC == null)
            return;

        Vector3 value = target - PC.transform.position;
        value.y = -worldToScreenTrans.offset1.y;
        if (value == Vector3.zero)
            return;
        value.Normalize();

        if (Camera.main == null)
            return;
        Vector2 screenDirection = (Vector2)(Camera.main.WorldToViewportPoint(value) - Camera.main.WorldToViewportPoint(Vector3.zero));


        screenDirection.Normalize();

        arrow.transform.up = screenDirection;

        //设置箭头的偏移位置
        worldToScreenTrans.offset2 = radius * new Vector3(screenDirection.x,screenDirection.y,0);

    }
	
}
