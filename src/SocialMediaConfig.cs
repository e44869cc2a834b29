/// <summary>
/// Constant text for sharing the game on Twitter and Facebook. It holds the two post messages, the
/// paths of the share images under a SocialMedia folder, the links to post, the link name, and the
/// linked image's URL and caption.
/// </summary>
public static class SocialMediaConfig {
    public const string TWITTER_MESSAGE = "I'm playing the escalation in First Strike, an action-packed nuclear strategy game from @examplestudio! #firststrike";
    public const string TWITTER_STREAMING_ASSETS_IMAGE_PATH = "/SocialMedia/twitter_shareimage.png";
    public const string TWEETSHEET_LINK = "http://short.example/game";
    public const string FB_MESSAGE = "First Strike Game - Play the escalation in an action-packed nuclear strategy game! http://short.example/game #firststrike";
    public const string FB_STREAMING_ASSETS_IMAGE_PATH = "/SocialMedia/fb_shareimage.png";
    public const string FB_LINK = "http://studio.example/games/first-strike/";
    public const string FB_LINK_NAME = "First Strike Game";
    public const string FB_LINKED_IMAGE_URL = "http://studio.example/media/medialibrary/2014/01/fb_shareimage.png";
    public const string FB_LINKED_IMAGE_CAPTION = "";
}
