/*
 * Plays sounds, raises AnimEndEvent, and jumps the current animator state to a time given in
 * seconds, either always or only when FighterRating matches a fixed value. When both
 * m_enableMirror and UseMirror are true, it also mirrors every child camera across its local X
 * axis after each frame's update. Start caches the Animator and the cameras, including inactive
 * ones, so LateUpdate and SkipTo depend on it having run.
 */
using UnityEngine;

public class AnimHelper : MonoBehaviour {
	private Animator m_animator;
    public bool m_enableMirror;
    public bool m_isRight;
	public delegate void AnimEndHandler();
	public event AnimEndHandler AnimEndEvent;

    public int FighterRating { get; set; }

    public bool UseMirror { get; set; }
    private Camera[] m_cameras;

    private GameObject m_attacker;

	void Start () {
		m_animator = this.gameObject.GetComponent<Animator>();
        m_cameras = this.gameObject.GetComponentsInChildren<Camera>(true);
	}

    /// <summary>
    /// Runs after animation has updated transforms for the frame, so the flip is applied to
    /// whatever pose the cameras hold at that point.
    /// </summary>
    void LateUpdate()
    {
        if (!m_enableMirror)
        {
            return;
        }
        if (UseMirror == false)
        {
            return;
        }

        // 摄像机的镜像
        for (int i = 0, length = m_cameras.Length; i < length; ++i)
        {
            Camera camera = m_cameras[i];
            Vector3 pos = camera.gameObject.transform.localPosition;
            camera.gameObject.transform.localPosition = new Vector3(-pos.x, pos.y, pos.z);

            // A quaternion and its negation give the same rotation, so (-x, y, z, -w) equals (x,
            // -y, -z, w). That is the rotation reflected through the local YZ plane, which matches
            // the negated x position above.
            Quaternion rotation = camera.gameObject.transform.localRotation;
            camera.gameObject.transform.localRotation = new Quaternion(-rotation.x, rotation.y, rotation.z, -rotation.w);
        }
    }

    public void OnAnimEnd()
    {
        if(AnimEndEvent != null)
        {
            AnimEndEvent();
        }
    }

    public void PlaySoundFighter()
    {
        AudioManager.Instance.PlaySoundEffect("fly");
    }

    public void PlaySoundGun()
    {
        AudioManager.Instance.PlaySoundEffect("gun_long");
    }

    public void PlaySoundMissile()
    {
        AudioManager.Instance.PlaySoundMissile();
    }

    public void PlaySoundExplode()
    {
        AudioManager.Instance.PlaySoundExplode();
    }

    /// <summary>
    /// Does nothing before Start has found an Animator. Otherwise it restarts the current state of
    /// layer 0 at the requested point.
    /// </summary>
    public void SkipTo(float time)
    {
        if(m_animator != null)
        {
            AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
            // stateInfo.length is in seconds, so time 1.5 on a 3-second state gives 0.5.
            float normalizedTime = time / stateInfo.length;
            m_animator.Play(stateInfo.nameHash, -1, normalizedTime);
        }
    }

    /// <summary>
    /// This method and the two below differ only in the rating they compare against. Each is a
    /// no-op unless FighterRating equals that value.
    /// </summary>
    public void SkipToForRating2(float time)
    {
        // 评分为2是跳过
        if (this.FighterRating == 2)
        {
            SkipTo(time);
        }
    }


    public void SkipToForRating3(float time)
    {
        // 评分为3是跳过
        if (this.FighterRating == 3)
        {
            SkipTo(time);
        }
    }


    public void SkipToForRating4(float time)
    {
        // 评分为4是跳过
        if (this.FighterRating == 4)
        {
            SkipTo(time);
        }
    }

}
