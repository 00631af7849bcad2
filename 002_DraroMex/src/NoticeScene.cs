/*
 * Pops up a notice page in a UniWebView. Create finds the web view on the content object. DidIn
 * sizes it to that object's on-screen rectangle and loads the notice URL. Exit stops and hides it
 * before the out animation, and the confirm button pops the scene.
 */
using UnityEngine;
using Britero;

public class NoticeScene : Scene {

    private GameObject m_content;

    private UniWebView m_webView;
    
    public NoticeScene()
    {
        CacheGroupName = "global";
    }
    
    public override GameObject Create()
    {
        
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Other/notice");

        m_content = FindChildObject("content");
        m_webView = m_content.GetComponent<UniWebView>();
        
        AddButtonAction("btn_confirm", () => {
            SceneManager.Instance.PopScene();
        });

        return RootObject;
    }

    public override void Enter(string option, System.Collections.Generic.Dictionary<string, object> data)
    {
        base.Enter(option, data);
    }

    public override void DidIn()
    {
        
        RectTransform renderSTransform = Game.Instance.PopupCanvasObject.GetComponent<RectTransform>();
        float screenW = renderSTransform.sizeDelta.x;
        float screenH = renderSTransform.sizeDelta.y;
        
        RectTransform contentRect = m_content.GetComponent<RectTransform>();
        float posX = contentRect.anchoredPosition.x;
        float posY = contentRect.anchoredPosition.y;
        float contentW = contentRect.rect.width;
        float contentH = contentRect.rect.height;

        // Turns the content box's centre-based anchored position into edge offsets from the canvas
        // corner, with the y terms using the negated posY. For example, a 1136x640 canvas and an
        // 800x400 box at (0,0) give x edges of 168 and 968 and y edges of 120 and 520.
        float leftPosX = posX - contentW / 2 + screenW / 2;
        float leftPosY = -posY - contentH / 2 + screenH / 2;

        float rightPosX = posX + contentW / 2 + screenW / 2;
        float rightPosY = -posY + contentH / 2 + screenH / 2;

        Camera cs = Game.Instance.MainCamera.GetComponent<Camera>();
        
        // The edges become 0-to-1 viewport fractions of the canvas and then camera pixels, so the
        // insets follow the real screen resolution.
        Vector3 leftDownPos = cs.ViewportToScreenPoint(new Vector3(leftPosX / screenW, leftPosY / screenH, 0));
        Vector3 topRightPos = cs.ViewportToScreenPoint(new Vector3(rightPosX / screenW, rightPosY / screenH, 0));

        m_webView.SetShowSpinnerWhenLoading(false);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_webView.SetTransparentBackground(true);
            
            float scale = 1.0f;
            // On retina iOS screens, pixel values are halved before they are used as insets.
            if (UniWebViewHelper.RunningOnRetinaIOS())
            {
                scale = 2.0f;
            }
            m_webView.insets = new UniWebViewEdgeInsets((int)(leftDownPos.y / scale),
                (int)(leftDownPos.x / scale),
                (int)((cs.pixelWidth - topRightPos.y) / scale),
                (int)((cs.pixelHeight - topRightPos.x) / scale));
        }
        else
        {
            m_webView.insets = new UniWebViewEdgeInsets((int)(leftDownPos.y),
                (int)(leftDownPos.x),
                (int)(cs.pixelHeight - topRightPos.y),
                (int)(cs.pixelWidth - topRightPos.x));
        }

        m_webView.url = DraroMex.AppCenter.Instance.NoticeUrl;
        // Loading is skipped when no notice URL is set.
        if (m_webView.url != string.Empty) {
            m_webView.Load();
        }
    }

    public override void Exit()
    {
        m_webView.Stop();
        // The web view is stopped and hidden before the out animation starts.
        m_webView.Hide();
        
        m_anim.SetTrigger("out");
    }
}
