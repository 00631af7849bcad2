/*
 * Keeps the player's mails in one sorted list with an Id-to-position map and splits them into
 * system mails (Type 0) and award mails (Type 1). RefreshMails and UpdateMails both end the same
 * way: sort, rebuild the map, then FillListsByType, which also recomputes CanReceiveAward and
 * CanReadSysMail. Mails of any other type stay only in the main list.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerMails  {
	#region property
	public List <Mail> Mails { get; private set; }
	public Dictionary <string, int> MailLookupMap { get; private set; }

	public List <Mail> SystemMails { get; private set; }
	public List <Mail> AwardMails { get; private set; }
	public bool CanReceiveAward { get; private set; }
	/// <summary>
	/// The public setter lets callers clear the flag; RefreshCanReadSysMail sets it again from the
	/// list.
	/// </summary>
	public bool CanReadSysMail { get; set; }
	#endregion
	
	#region method
	public PlayerMails ( ) {
		Mails = new List<Mail> ( );
		MailLookupMap = new Dictionary<string, int> ( );
		
		SystemMails = new List<Mail> ( );
		AwardMails = new List<Mail> ( );
	}
	
	/// <summary>
	/// 根据刚刚更新的邮件数据重整邮件查找表
	/// </summary>
	private void RebuildLookupMap() {
		MailLookupMap.Clear ( );
		for ( int i = 0, count = Mails.Count; i < count; i++ ) {
			MailLookupMap[Mails[i].Id] = i;
		}
	}
	
	/// <summary>
	/// 给定邮件的ObjId，获取邮件在数组中的索引
	/// </summary>
	/// <param name="mailObjId">邮件对象Id</param>
	/// <returns>邮件索引，-1表示没找到</returns>
	public int GetMailIndexByObjId( string mailObjId ) {
		if ( MailLookupMap.ContainsKey ( mailObjId ) ) {
			int mailIndex = MailLookupMap[mailObjId ];
			return mailIndex;
		}
		else {
			return -1;	
		}
	}
	
	/// <summary>
	/// 给定邮件的ObjId，获取邮件类
	/// </summary>
	/// <param name="mailObjId">邮件对象Id</param>
	/// <returns>邮件类</returns>	
	public Mail GetMailByObjId( string mailObjId ) {
		int index = GetMailIndexByObjId ( mailObjId );
		if ( index >= 0 ) {
			return Mails[index];	
		}
		else {
			return null;
		}
	}
	
	/// <summary>
	/// 刷新当前邮件信息
	/// </summary>
	/// <param name="playerMails">一份完整的邮件Json信息</param>
	public void RefreshMails( JsonData playerMails ) {
		Mails.Clear ( );
		for ( int i = 0, count = playerMails.Count; i < count; i++ ) {
			JsonData mailJson = playerMails[i];
			Mail mail = new Mail ( );
			mail.Parse ( mailJson );
			Mails.Add ( mail );
		}
		Mails.Sort ( Mail.SortFunc );
		RebuildLookupMap ( );
		FillListsByType ( );
	}
	
	/// <summary>
	/// 根据服务器发来的邮件变化值更新邮件信息
	/// </summary>
	public void UpdateMails( JsonData updatedMails ) {
		for ( int i = 0, count = updatedMails.Count; i < count; i++ ) {
			JsonData updatedMail = updatedMails[i];
			// Existing mails are reparsed in place and no mail is removed here, so the list only
			// grows or changes.
			Mail mail = GetMailByObjId ( (string)updatedMail["id"] );
			if ( mail != null ) {
				mail.Parse ( updatedMail );
			}
			else {
				mail = new Mail ( );
				mail.Parse ( updatedMail );
				Mails.Add ( mail );
			}
		}
		Mails.Sort ( Mail.SortFunc );
		RebuildLookupMap ( );
		FillListsByType ( );
	}

	public void FillListsByType ( ) {
		// Both typed lists are rebuilt from scratch each time and follow the sorted order of
		// Mails.
		SystemMails.Clear ( );
		AwardMails.Clear ( );

		for ( int i = 0, count = Mails.Count; i < count; i++ ) {
			Mail mail = Mails[i];
			if ( mail.Type == 0 ) {
				SystemMails.Add ( mail );
			}
			else if ( mail.Type == 1 ) {
				AwardMails.Add ( mail );
			}
		}
		RefreshCanReceiveAward ( );
		RefreshCanReadSysMail ( );
	}

	/// <summary>
	/// True when at least one award mail has a State other than 2. The inner check only skips
	/// repeat assignments; the loop still visits every mail.
	/// </summary>
	public void RefreshCanReceiveAward( ) {
		CanReceiveAward = false;
		foreach ( Mail mail in AwardMails ) {
			if ( !CanReceiveAward ) {
				if ( mail.State != 2 ) {
					CanReceiveAward = true;
				}
			}
		}
	}

	/// <summary>
	/// Same rule for system mails, with State 1 as the value that does not count.
	/// </summary>
	public void RefreshCanReadSysMail( ) {
		CanReadSysMail = false;
		foreach ( Mail mail in SystemMails ) {
			if ( !CanReadSysMail ) {
				if ( mail.State != 1 ) {
					CanReadSysMail = true;
				}
			}
		}
	}
	#endregion
}
