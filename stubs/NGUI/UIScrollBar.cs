// Stand-in for NGUI's UIScrollBar: a slider whose value scrolls the scroll view it is attached to.
public class UIScrollBar : UISlider
{
}
