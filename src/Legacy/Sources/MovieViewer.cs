using UnityEngine;

/// <summary>
/// Overrides behaviour of ImageViewer to play and stop the videos of the images.
/// </summary>
public class MovieViewer : ImageViewer
{
    /// <summary>
    /// The base class handles the fade. The video starts on the shown image and stops on the hidden
    /// one.
    /// </summary>
    protected override void SwitchSprites(Sprite forShow, Sprite forHide)
    {
        // Logic from baseclass
        base.SwitchSprites(forShow, forHide);

        // Custom logic from subclass
        forShow.PlayVideo(true);
        forHide.StopVideo();
    }
    
    protected override void ActivateImage(Sprite image)
    {
        // Logic from baseclass
        base.ActivateImage(image);

        // Custom logic from subclass
        image.PlayVideo(true);
    }

    /// <summary>
    /// CastVisibleCondition deactivates every loaded image, so this stops every video except the
    /// current one.
    /// </summary>
    protected override void DeactivateImage(Sprite image)
    {
        // Logic from baseclass
        base.DeactivateImage(image);

        // Custom logic from subclass
        image.StopVideo();
    }
}
