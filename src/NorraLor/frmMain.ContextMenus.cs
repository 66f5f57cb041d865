/*
 * Handles the main form's menu commands: the version dialog, the main tab and process-info tab
 * menus, the database file and table list menus, table-info refresh, and the query editor's edit
 * menu. Every event handler wraps its work in try/catch, logs any exception through
 * NtLog.WriteErrLog with the declaring type and method name, and returns, so errors never reach
 * the UI. Edit handlers find their target by casting sender's Owner to ContextMenuStrip and
 * reading SourceControl. Other handlers look up the first matching control in
 * tabMain.SelectedTab.Controls through GetControlsObject. Tab titles follow a "database:name" form
 * that the save, unregister and add-table code all rely on.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Reflection;

using System.Data.SQLite;

using FenbeLia.RenbeNex;

namespace FenbeLia.NorraLor
{
	/// <summary>
	/// フォームクラス
	/// </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// バージョン情報
		/// </summary>
		private void mnuVersionInfo_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The using block disposes the dialog after ShowDialog returns, because a form
				// shown modally is hidden rather than disposed when it closes.
				using (frmVersionInfo frm = new frmVersionInfo())
				{
					frm.StartPosition = FormStartPosition.CenterParent;
					frm.ShowDialog();
				}
			}
			catch (Exception err)
			{
				// GetCurrentMethod supplies the class and handler names, so each log entry shows
				// which menu command failed.
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// メインタブのコンテキストメニューのポップアップ
		/// </summary>
		private void tabMainMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			try
			{
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)sender;
				// SourceControl is the control the menu was opened on; the casts assume a tab
				// whose Tag holds a TAB_INFO, and with no tabs SelectedTab is null and the throw
				// is logged, leaving the items as they were.
				NtTabControl tabTarget = (NtTabControl)(contextMenuStrip.SourceControl);
				TAB_INFO stabInfo = (TAB_INFO)tabTarget.SelectedTab.Tag;

				if (stabInfo.TabKind == TAB_KIND.クエリ)
				{
					// The editor is read from tabMain's selected page rather than from tabTarget,
					// so the label comes from the main tab's current query.
					NtRichTextBox queryRtf = (NtRichTextBox)GetControlsObject(tabMain.SelectedTab.Controls, typeof(NtRichTextBox).Name);
					string tmp = string.Empty;
					// A query loaded from disk carries its path; an unsaved one falls back to the
					// tab title.
					if (!string.IsNullOrEmpty(queryRtf.pstrSQLFilePash))
					{
						tmp = queryRtf.pstrSQLFilePash;
					}
					else
					{
						string[] titleWork = tabMain.SelectedTab.Text.Split(new char[] { ':' });
						// The title is split on every colon and element 1 is taken:
						// "main.db:Query1" gives "Query1", and a title without a colon throws
						// IndexOutOfRangeException, which is logged.
						tmp = titleWork[1];
					}

					// GetFileName keeps only the last path segment, so a path ending in
					// "\sql\a.sql" shows "a.sql の保存(&S)", where &S makes S the access key.
					tabMainMenuStrip.Items[mnuTabMainSave.Name].Text = Path.GetFileName(tmp) + " の保存(&S)";
					tabMainMenuStrip.Items[mnuTabMainSave.Name].Visible = true;
					tabMainMenuStrip.Items[mnuTabMainSeparator1.Name].Visible = true;
					tabMainMenuStrip.Items[mnuTabMainSQLIndent.Name].Visible = true;
					tabMainMenuStrip.Items[mnuTabMainSeparator2.Name].Visible = true;
				}
				else
				{
					// Non-query tabs hide Save, SQL indent and both separators, so the menu only
					// offers the tab-close commands.
					tabMainMenuStrip.Items[mnuTabMainSave.Name].Visible = false;
					tabMainMenuStrip.Items[mnuTabMainSeparator1.Name].Visible = false;
					tabMainMenuStrip.Items[mnuTabMainSQLIndent.Name].Visible = false;
					tabMainMenuStrip.Items[mnuTabMainSeparator2.Name].Visible = false;
				}
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (メインタブのコンテキストメニュー)保存
		/// </summary>
		private void mnuTabMainSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem tos = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)tos.Owner;
				NtTabControl tabTarget = (NtTabControl)(contextMenuStrip.SourceControl);
				// The file name is derived exactly as in tabMainMenuStrip_Opening, so the saved
				// name matches the one shown on the menu item.
				NtRichTextBox queryRtf = (NtRichTextBox)GetControlsObject(tabMain.SelectedTab.Controls, typeof(NtRichTextBox).Name);

				string tmp = string.Empty;
				if (!string.IsNullOrEmpty(queryRtf.pstrSQLFilePash))
				{
					tmp = queryRtf.pstrSQLFilePash;
				}
				else
				{
					string[] titleWork = tabMain.SelectedTab.Text.Split(new char[] { ':' });
					tmp = titleWork[1];
				}

				// tmp is either a full path or a bare title such as "Query1"; the editor is passed
				// by ref together with it.
				SaveRichTextBox(ref queryRtf, tmp);
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}


		/// <summary>
		/// 指定以外のタブを破棄する (破棄でタブコントロールからも外れる)
		/// </summary>
		/// <param name="tab">タブコントロール</param>
		/// <param name="keepPage">残すタブ (null ならすべて破棄)</param>
		private void DisposeTabPages(TabControl tab, TabPage keepPage)
		{
			// Disposing a page also removes it from the collection, so the loop runs backwards to
			// keep unvisited indices stable: with [A,B,C] and B kept, C goes at 2, B is skipped at
			// 1, A goes at 0, leaving [B]; a null keepPage matches no page, so all are disposed.
			for (int idx = tab.TabPages.Count - 1; idx >= 0; idx--)
			{
				if (tab.TabPages[idx] != keepPage)
				{
					tab.TabPages[idx].Dispose();
				}
			}
		}

		/// <summary>
		/// フォーム (メインタブのコンテキストメニュー)ほかのタブを閉じる
		/// </summary>
		private void mnuTabMainOtherTabClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				// 指定以外のタブを閉じる
				TabPage rootPage = tabMain.SelectedTab;
				// After the other pages are disposed, Clear and Add re-insert the kept page so it
				// ends up as the single page in the control.
				DisposeTabPages(tabMain, rootPage);
				tabMain.TabPages.Clear();
				tabMain.TabPages.Add(rootPage);
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (メインタブのコンテキストメニュー)閉じる
		/// </summary>
		private void mnuTabMainTabClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				// SelectedIndex is -1 when the control has no pages, so there is nothing to close.
				if (tabMain.SelectedIndex != -1)
				{
					// タブを閉じる (破棄でタブコントロールからも外れる)
					tabMain.SelectedTab.Dispose();

					// コレクション
					GC.Collect();
				}
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// SQL整形
		/// </summary>
		private void mnuTabMainSQLIndent_Click(object sender, System.EventArgs e)
		{
			try
			{
				NtRichTextBox queryObj = (NtRichTextBox)GetControlsObject(tabMain.SelectedTab.Controls, typeof(NtRichTextBox).Name);
				// The whole text is replaced by the SQLIndent result, so the formatted SQL
				// overwrites the editor content.
				queryObj.Text = ntSql.SQLIndent(queryObj.Text);
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (処理情報コンテキストメニュー)ほかのタブを閉じる
		/// </summary>
		private void mnuTabProcInfoOtherTabClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				// 指定以外のタブを閉じる
				TabPage rootPage = tabProcInfo.SelectedTab;
				// Same dispose, Clear and re-add sequence as the main tab version, applied to
				// tabProcInfo.
				DisposeTabPages(tabProcInfo, rootPage);
				tabProcInfo.TabPages.Clear();
				tabProcInfo.TabPages.Add(rootPage);
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (処理情報コンテキストメニュー)閉じる
		/// </summary>
		private void mnuTabProcInfoClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The -1 check skips closing when tabProcInfo has no pages.
				if (tabProcInfo.SelectedIndex != -1)
				{
					// タブを閉じる (破棄でタブコントロールからも外れる)
					tabProcInfo.SelectedTab.Dispose();

					// コレクション
					GC.Collect();
				}
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (データベース名コンテキストメニュー)名前の変更
		/// </summary>
		private void mnulvwDBFileRenameDB_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Rename needs a selected database; with none the handler does nothing.
				if (lvwDBFile.SelectedItems.Count != 0)
				{
					using (frmRename frm = new frmRename())
					{
						// コントロールの設定
						frm.DBFileListView = lvwDBFile;
						// The dialog gets the list, the item index and the current name; the name
						// is written back only when frm.Cancel is false.
						frm.ListViewIdx = lvwDBFile.SelectedItems[0].Index;
						frm.DBName = lvwDBFile.SelectedItems[0].SubItems[0].Text;
						frm.ShowDialog();
						if (!frm.Cancel)
						{
							lvwDBFile.SelectedItems[0].SubItems[0].Text = frm.DBName;
						}
					}
				}
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (データベース名コンテキストメニュー)登録解除
		/// </summary>
		private void mnulvwDBFileDispseDB_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lvwDBFile.SelectedItems.Count != 0)
				{
					// The index is kept so a neighbouring item can be reselected after the
					// selected item is removed.
					int selectIdx = lvwDBFile.SelectedItems[0].Index;

					bool flg = true;
					int iCount = 0;
					// Every main tab whose title prefix before the first colon equals the
					// database's Text is removed. After a removal the scan restarts at the same
					// index, because later pages shift down: [a.db:T1, b.db:T2, a.db:Q] removes
					// index 0, then index 1, then a pass finds nothing and ends.
					while (flg)
					{

						flg = false;
						for (int idx = iCount; idx < tabMain.TabPages.Count; idx++)
						{
							if (lvwDBFile.Items[lvwDBFile.SelectedItems[0].Index].Text == tabMain.TabPages[idx].Text.Split(new char[] { ':' })[0])
							{
								iCount = idx;
								// Remove takes the page out of tabMain without disposing it.
								tabMain.TabPages.Remove(tabMain.TabPages[idx]);
								flg = true;
								break;
							}
						}
					}

					// 選択項目削除
					lvwDBFile.SelectedItems[0].Remove();

					// 残ってる
					if (lvwDBFile.Items.Count != 0)
					{
						// The same index is reselected, or the last item when the removed one was
						// last: with 3 items and index 2 removed, Count becomes 2 and index 1 is
						// selected.
						if (lvwDBFile.Items.Count <= selectIdx)
						{
							lvwDBFile.Items[lvwDBFile.Items.Count - 1].Selected = true;
						}
						else
						{
							lvwDBFile.Items[selectIdx].Selected = true;
						}
					}
				}
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (テーブル名コンテキストメニュー)再表示
		/// </summary>
		private void mnulvwTableNameDispReFresh_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The database file list is passed to DispDBTables to reload the table list.
				DispDBTables(lvwDBFile);
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (テーブル名コンテキストメニュー)新規テーブル追加
		/// </summary>
		private void mnulvwTableNameAddTable_Click(object sender, System.EventArgs e)
		{
			try
			{
				// 新しいテーブルタブの表示
				tabMain.TabPages.Add(new TabPage(lvwDBFile.Items[lvwDBFile.SelectedItems[0].Index].Text + ":新しいテーブル"));
				tabMain.SelectedIndex = tabMain.TabPages.Count - 1;
				// The new page's index, the selected item's SubItems[1] text and an empty table
				// name are passed to NewTabTableInfo.
				NewTabTableInfo(tabMain.TabPages.Count - 1, lvwDBFile.Items[lvwDBFile.SelectedItems[0].Index].SubItems[1].Text, "");
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (テーブル名コンテキストメニュー)テーブルを削除
		/// </summary>
		private void mnulvwTableNameDelTable_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Both the database list and the table list are passed to DelDBTables.
				DelDBTables(lvwDBFile, lvwTableName);
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (テーブルの内容を含む…タブコンテキストメニュー)再表示
		/// </summary>
		private void mnuTabTableInfoDispReFresh_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Tag 情報取得
				NtTabControl ntTab = (NtTabControl)GetControlsObject(tabMain.SelectedTab.Controls, typeof(NtTabControl).Name);
				// A tab without a nested NtTabControl has no table to refresh; this return comes
				// before SuspendLayout, so no ResumeLayout is needed.
				if (ntTab == null)
				{
					return;
				}
				// The path and table name are copied out before the control is disposed, because
				// the rebuild needs them.
				string strDBFilePash = ntTab.strDBFilePash;
				string strTableName = ntTab.strTableName;

				// 画面の再描画を抑止
				this.SuspendLayout();
				// Clearing the page and disposing the old control are done best-effort; failures
				// are ignored so the rebuild still runs.
				try
				{
					tabMain.SelectedTab.Controls.Clear();
					ntTab.Dispose();
				}
				catch { }

				// 再表示
				AddTabTableInfo(tabMain.SelectedIndex, strDBFilePash, strTableName);
				try
				{
					// NtTabControl 情報取得
					NtTabControl tabTable = (NtTabControl)GetControlsObject(tabMain.SelectedTab.Controls, typeof(NtTabControl).Name);

					// 一覧情報取得
					NtDataGridView grdTable = (NtDataGridView)GetControlsObject(tabTable.SelectedTab.Controls, typeof(NtDataGridView).Name);
					// Focus goes to the grid on the rebuilt control's selected inner page; if the
					// lookup fails, the refresh still completes.
					grdTable.Focus();
				}
				catch { }
				// If AddTabTableInfo throws, this line is skipped and the catch below resumes the
				// layout.
				this.ResumeLayout();
			}
			catch (Exception err)
			{
				this.ResumeLayout();
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}


		/// <summary>
		/// フォーム (クエリリッチテキスト編集 コンテキストメニュー)
		/// </summary>
		private void QueryNtRichMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			try
			{
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)sender;
				// Redo and Undo are re-evaluated each time the menu opens, so they reflect the
				// editor the menu was opened on; the other edit items stay as set.
				NtRichTextBox rtbTarget = (NtRichTextBox)(contextMenuStrip.SourceControl);

				// やり直し
				if (rtbTarget.CanRedo)
				{
					mnuQueryNtRichRedo.Enabled = true;
				}
				else
				{
					mnuQueryNtRichRedo.Enabled = false;
				}

				// 元に戻す
				if (rtbTarget.CanUndo)
				{
					mnuQueryNtRichUndo.Enabled = true;
				}
				else
				{
					mnuQueryNtRichUndo.Enabled = false;
				}
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (クエリリッチテキスト編集 コンテキストメニュー)アンドゥ
		/// </summary>
		private void mnuQueryNtRichUndo_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)menuItem.Owner;
				// The editor is the control the context menu was opened on, so one menu can serve
				// several editors.
				NtRichTextBox ntRtb = (NtRichTextBox)contextMenuStrip.SourceControl;

				ntRtb.Undo();
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (クエリリッチテキスト編集 コンテキストメニュー)リドゥ
		/// </summary>
		private void mnuQueryNtRichRedo_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)menuItem.Owner;
				NtRichTextBox ntRtb = (NtRichTextBox)contextMenuStrip.SourceControl;

				ntRtb.Redo();
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (クエリリッチテキスト編集 コンテキストメニュー)切り取り
		/// </summary>
		private void mnuQueryNtRichCut_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)menuItem.Owner;
				NtRichTextBox ntRtb = (NtRichTextBox)contextMenuStrip.SourceControl;

				ntRtb.Cut();
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (クエリリッチテキスト編集 コンテキストメニュー)コピー
		/// </summary>
		private void mnuQueryNtRichCopy_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)menuItem.Owner;
				NtRichTextBox ntRtb = (NtRichTextBox)contextMenuStrip.SourceControl;

				ntRtb.Copy();
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (クエリリッチテキスト編集 コンテキストメニュー)貼り付け
		/// </summary>
		private void mnuQueryNtRichPaste_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)menuItem.Owner;
				NtRichTextBox ntRtb = (NtRichTextBox)contextMenuStrip.SourceControl;

				// Pasting as UnicodeText inserts plain text only, dropping any rich formatting on
				// the clipboard.
				DataFormats.Format myFormat = DataFormats.GetFormat(DataFormats.UnicodeText);

				// テキスト形式で貼り付け
				if (ntRtb.CanPaste(myFormat))
				{
					ntRtb.Paste(myFormat);
				}
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (クエリリッチテキスト編集 コンテキストメニュー)クリア
		/// </summary>
		private void mnuQueryNtRichClear_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)menuItem.Owner;
				NtRichTextBox ntRtb = (NtRichTextBox)contextMenuStrip.SourceControl;

				// Clear removes all of the editor's text.
				ntRtb.Clear();
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// フォーム (検索条件入力 コンテキストメニュー)コピー
		/// </summary>
		private void mnuNoInputNtRichCopy_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
				ContextMenuStrip contextMenuStrip = (ContextMenuStrip)menuItem.Owner;
				NtRichTextBox ntRtb = (NtRichTextBox)contextMenuStrip.SourceControl;

				// The search-input menu offers copy only, using the same SourceControl lookup as
				// the query editor.
				ntRtb.Copy();
			}
			catch (Exception err)
			{
				NtLog.WriteErrLog(MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, err);
				return;
			}
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are disposed only when disposing is true, meaning a call through
			// Dispose() rather than a finalizer; base.Dispose runs in both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

	}
}
