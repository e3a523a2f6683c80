/*
 * Describes the member dataview on top of the member table. It sets the listed columns, ignores
 * Password in queries, and lists the member's roles through the member-role link table.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System.Collections.Generic;

namespace BelraNo.Ms.Data.Dataviews
{
    [Dataview(Title = "成员管理", Alias = "m")]
    [DataviewColumn(Name = "Account",Title = "账号信息")]
    [DataviewColumn(Name = "Roles",Title = "角色")]
    [DataviewColumn(Name = "IsLock",Title = "状态")]
    [DataviewColumn(Name = "Memo",Title = "备注")]
    [QueryIgnores("Password")]
    [NotAllowAccessAction("Query")]
    public class MsMemberDv: MsMemberEntity
    {
        /// <summary>
        /// Roles are reached through MsMemberRoleEntity rows: MemberId matches this member and
        /// RoleId picks each role. The cascade attributes tie those link rows to saving and
        /// deleting the member.
        /// </summary>
        [Navigate(typeof(MsMemberRoleEntity), nameof(MsMemberRoleEntity.MemberId), nameof(MsMemberRoleEntity.RoleId))]
        [CascadeDelete]
        [CascadeSave]
        public List<MsRoleEntity> Roles { get; set; }
    }
}
