/*
 * Holds the SQL text sent to the MICROS database schema as compile-time string constants: tender,
 * discount and service definitions, devices, revenue centers, tables, employees, menu items and
 * condiments, and check details. Some constants are complete queries. Others contain
 * composite-format items such as {0}, {1} and {2}, which must be filled with matching arguments
 * before the text is valid SQL. The class holds no state.
 */
using System;
using System.Data.Common;
using System.Linq;

namespace CalvoLin.Micros3700
{
    /// <summary>
    /// The class and its constants have internal access, so only code in the same assembly can read
    /// these strings.
    /// </summary>
    class SQL
    {
        internal const string GetTenderTypes = "SELECT Obj_Num, Name FROM MICROS.Tmed_Def";
        /// <summary>
        /// Returns a single value, the narrowest positive printer column width among devices. Null
        /// and zero widths are filtered out so they cannot become the minimum. If no device
        /// qualifies, MIN yields NULL rather than no row.
        /// </summary>
        internal const string GetPrintLineWidth = "select min(prntr_cols) from micros.dev_def where prntr_cols is not null and prntr_cols > 0";
        /// <summary>
        /// {0} is not quoted, so the revenue center number must be formatted as bare numeric text.
        /// </summary>
        internal const string GetOpenTicketCount = "select count(*) as CheckCount from micros.v_r_guest_checks where rvc_number = {0} and flg_check_open = 'T'";
        /// <summary>
        /// {0} sits inside IN (...), so it must be a comma-separated list of chk_seq values, e.g.
        /// "101,102". The result holds only those checks whose chk_open is 'F'.
        /// </summary>
        internal const string GetClosedTickets = "select chk_seq from micros.chk_dtl where chk_seq in ({0}) and chk_open='F'";
        /// <summary>
        /// The inner joins drop menu items that lack a family group, report row or type class.
        /// isnull replaces each missing preset amount with the text '0.00', so all ten preset
        /// columns come back non-null. The nolock hints read without shared locks and may see
        /// uncommitted rows.
        /// </summary>
        internal const string GetMenuItems = "SELECT MI_DEF.Obj_Num, MI_DEF.Name_1, MI_DEF.mi_slu_seq, FAM_GRP_DEF.Fam_Grp_Seq, FAM_GRP_DEF.Name, MI_DEF.mlvl_class_seq as MenuLevelClass, isnull(RPT.Preset_Amt_1, '0.00') as Preset_Amt_1, isnull(RPT.Preset_Amt_2, '0.00') as Preset_Amt_2, isnull(RPT.Preset_Amt_3, '0.00') as Preset_Amt_3, isnull(RPT.Preset_Amt_4, '0.00') as Preset_Amt_4, isnull(RPT.Preset_Amt_5, '0.00') as Preset_Amt_5, isnull(RPT.Preset_Amt_6, '0.00') as Preset_Amt_6, isnull(RPT.Preset_Amt_7, '0.00') as Preset_Amt_7, isnull(RPT.Preset_Amt_8, '0.00') as Preset_Amt_8, isnull(RPT.Preset_Amt_9, '0.00') as Preset_Amt_9, isnull(RPT.Preset_Amt_10, '0.00') as Preset_Amt_10, mi_class.ob_mi03_cond as IsCondiment, mi_class.ob_mi19_enable_multi_prices as EnableMultiPrices, cond_grp_mem_seq as CondimentMembershipSeq, cond_req as RequiredCondimentSelectionSeq, cond_allowed as AllowedCondimentSelectionSeq FROM MICROS.v_mi_def MI_DEF with (nolock) INNER JOIN MICROS.vsc_fam_grp_def FAM_GRP_DEF with (nolock) on MI_DEF.fam_grp_seq = FAM_GRP_DEF.fam_grp_seq INNER JOIN MICROS.v_mi_def_rpt RPT with (nolock) on MI_DEF.Obj_Num = RPT.MENUITEM_NUMBER Join micros.mi_type_class_def mi_class with (nolock) On MI_DEF.mi_type_seq = mi_class.mi_type_seq where MI_DEF.name_1 is not NULL";

        /// <summary>
        /// An item is returned only when both flags are 'T': it is marked for availability
        /// checking, and its status marks it out.
        /// </summary>
        internal const string GetOutOfStockItems = "select mi_def.obj_num from micros.mi_status inner join micros.mi_def on mi_status.mi_seq = mi_def.mi_seq where mi_def.ob_mi31_chk_mi_avail = 'T' and mi_status.ob_mi32_out_of_mi = 'T'";
        
        /// <summary>
        /// Uses the same joins and name filter as GetMenuItems, so a count of 1 means the item
        /// would appear there. {0} is unquoted and numeric. {1} is quoted and compared with the
        /// condiment flag, e.g. 'T'.
        /// </summary>
        internal const string CheckMenuItem = "SELECT count(*) as ItemCount FROM MICROS.v_mi_def MI_DEF with (nolock) INNER JOIN MICROS.vsc_fam_grp_def FAM_GRP_DEF with (nolock) on MI_DEF.fam_grp_seq = FAM_GRP_DEF.fam_grp_seq INNER JOIN MICROS.v_mi_def_rpt RPT with (nolock) on MI_DEF.Obj_Num = RPT.MENUITEM_NUMBER Join micros.mi_type_class_def mi_class with (nolock) On MI_DEF.mi_type_seq = mi_class.mi_type_seq Where MI_DEF.name_1 is not NULL and MI_DEF.Obj_Num = {0} and mi_class.ob_mi03_cond = '{1}'";

        /// <summary>
        /// The three queries differ only in the Type filter: 'D' here, 'S' in the next, and none in
        /// the third. Each keeps only named rows with ob_dsvc03_amt = 'T'.
        /// </summary>
        internal const string GetDiscountTypes = "SELECT Obj_Num, Name FROM MICROS.dsvc_def where Type='D' and Name is not null and ob_dsvc03_amt = 'T'";
        internal const string GetServiceTypes = "SELECT Obj_Num, Name FROM MICROS.dsvc_def where Type='S' and Name is not null and ob_dsvc03_amt = 'T'";
        internal const string GetDiscountServiceTypes = "SELECT Obj_Num, Name FROM MICROS.dsvc_def where Name is not null and ob_dsvc03_amt = 'T'";

        internal const string GetPrinters = "SELECT Obj_Num, Name FROM MICROS.dev_def WHERE type='R'";
        internal const string GetTables = "SELECT t.Obj_Num, t.Name, rc.Obj_Num As RVC_Number FROM MICROS.tbl_def t with (nolock) Join MICROS.rvc_def rc with (nolock) On t.Rvc_Seq = rc.Rvc_Seq";
        internal const string GetUsers = "SELECT Obj, ID, Name_2, Name_1 FROM MICROS.v_emp_def";
        internal const string GetRevenueCenters = "SELECT Obj_Num, Name FROM MICROS.rvc_def";
        internal const string GetMenuLevels = "SELECT Obj_Num, Name, main_mlvl_1_name, main_mlvl_2_name, main_mlvl_3_name, main_mlvl_4_name, main_mlvl_5_name, main_mlvl_6_name, main_mlvl_7_name, main_mlvl_8_name, main_mlvl_9_name, main_mlvl_10_name FROM MICROS.rvc_def where Obj_Num = {0}";
        /// <summary>
        /// TOP 1 has no ORDER BY, so the database does not guarantee which revenue center row is
        /// returned.
        /// </summary>
        internal const string GetFirstMenuLevels = "SELECT top 1 Obj_Num, Name, main_mlvl_1_name, main_mlvl_2_name, main_mlvl_3_name, main_mlvl_4_name, main_mlvl_5_name, main_mlvl_6_name, main_mlvl_7_name, main_mlvl_8_name, main_mlvl_9_name, main_mlvl_10_name FROM MICROS.rvc_def";
        internal const string GetOrderTypes = "SELECT Order_Type_Seq, Name from MICROS.Order_Type_Def";
        internal const string GetMenuLevelClasses = "SELECT * from micros.mlvl_class_def";
        internal const string GetSluDefs = "select mi_slu_seq, name from micros.mi_slu_def";
        internal const string GetCondimentGroups = "select cond_grp_seq, name from micros.cond_grp_def";
        internal const string GetCondimentGroupMemberships = "select * from micros.cond_grp_mem_def";
        internal const string GetCondimentSelections = "select cond_grp_sel_seq, obj_num, name as Name from micros.cond_grp_sel_def";
        internal const string GetCondimentGroupSelectionRelationships = "select cond_grp_sel_seq as SelectionId, cond_grp_seq as GroupId, min_val as Min, max_val as Max, ob_use_min_max as UseMinMax from micros.cond_grp_sel_ext_def";
        
        /// <summary>
        /// Sorting by trans_seq descending puts the row from the highest-numbered transaction with
        /// a detail of type 'T' first. Callers wanting a single employee can take the first row.
        /// </summary>
        internal const string GetCheckClosureInfo = "select chk.chk_seq, chk.chk_clsd_date_time, emp.emp_seq, emp.obj_num, emp.last_name, emp.first_name from micros.chk_dtl chk inner join micros.v_dtl dtl on chk.chk_seq = dtl.chk_seq inner join micros.trans_dtl trans on dtl.trans_seq = trans.trans_seq inner join micros.emp_def emp on trans.trans_emp_seq = emp.emp_seq where dtl.dtl_type = 'T' and chk.chk_seq = {0} order by trans.trans_seq desc";
        /// <summary>
        /// {0} and {1} are quoted bounds, and BETWEEN includes both ends. {2} is unquoted and must
        /// be numeric text matched exactly against sub_ttl.
        /// </summary>
        internal const string FindCheck = "select chk_seq, id, chk_num, order_type_seq, rvc_seq, chk_open_date_time, sub_ttl, tax_ttl, auto_svc_ttl, other_svc_ttl from micros.chk_dtl where chk_open_date_time between '{0}' and '{1}' and sub_ttl = {2}";
        /// <summary>
        /// The left outer join keeps lines that have no ref_dtl entry, with ref returned as NULL.
        /// Sorting by trans_seq and then dtl_seq returns lines in detail order within each
        /// transaction.
        /// </summary>
        internal const string GetCheckLines = "SELECT mi_def.obj_num, mi_def.name_1, ref_dtl.ref, mi_dtl.trans_seq, mi_dtl.dtl_seq, mi_dtl.mi_seq, mi_dtl.price_lvl, mi_dtl.cndmnt_grp, mi_dtl.refill_base_price, mi_dtl.parent_dtl_seq, mi_dtl.ob_is_condiment, mi_type_class_def.ob_mi21_cond_prefix as ob_is_prefix FROM micros.mi_dtl inner join micros.mi_def on mi_dtl.mi_seq = mi_def.mi_seq join micros.mi_type_class_def on mi_def.mi_type_seq = mi_type_class_def.mi_type_seq left outer join micros.ref_dtl on mi_dtl.trans_seq = ref_dtl.parent_trans_seq and mi_dtl.dtl_seq = ref_dtl.parent_dtl_seq where mi_dtl.trans_seq in (SELECT trans_seq FROM micros.trans_dtl where chk_seq = {0}) order by mi_dtl.trans_seq, mi_dtl.dtl_seq";
        /// <summary>
        /// Only open times after the literal bound are considered. With no such check, MIN returns
        /// NULL.
        /// </summary>
        internal const string EarliestCheck = "select min(chk_open_date_time) from micros.chk_dtl where chk_open_date_time > '2016-01-01'";

        /// <summary>
        /// Works like FindCheck without the subtotal filter, returning every check opened within
        /// the inclusive range.
        /// </summary>
        internal const string GetChecks = "select chk_seq, chk_num, order_type_seq, rvc_seq, id, chk_open, chk_open_date_time, chk_clsd_date_time, sub_ttl, tax_ttl, auto_svc_ttl, other_svc_ttl from micros.chk_dtl where chk_open_date_time between '{0}' and '{1}'";
    }
}
