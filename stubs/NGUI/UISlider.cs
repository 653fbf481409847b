// Stand-in for NGUI's UISlider: a progress bar the player can drag; no pointer input here.
public class UISlider : UIProgressBar
{
}
