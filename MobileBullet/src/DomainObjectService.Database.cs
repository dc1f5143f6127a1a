/*
 * Opens the app-wide database and the per-user board database, exposes the app settings kept in
 * the former as typed properties, and queries domain objects from the latter. InitAppDatabase must
 * run before anything that reads m_db_app. It checks a schema string built from the table
 * definitions against the copy stored in the file, and rebuilds the app database when they differ.
 * The stored board schema also decides whether every cached board file is deleted.
 * InitBoardDatabase switches m_db_board and CurrentHashkey together, raising the static
 * BoardOpenedOrClosed event on close and open. The Find/Get/GetWhere family reads from that board
 * database and merges base and pending tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading;
using System.Linq.Expressions;
using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;
using Database = Peltadex.Mobile.Sqlite.Database;

namespace MobileBullet
{
	/// <summary>
	/// Service class that provides domain object services, e.g. create, find, get etc. domain objects.
	/// Handles transparently the custom persistency, and the dynamic linking of pending and http domain types.
	/// </summary>
	internal partial class DomainObjectService : IDisposable, IInstanceId
	{
                /// <summary>
                /// Makes at most two passes over the app database. The first pass opens the
                /// existing file. If its stored schema differs from the current one, the second
                /// pass deletes the file and recreates it. After the loop it deletes the cached
                /// board files if the board schema has changed.
                /// </summary>
                private void InitAppDatabase()
                {
                        // The short name is kept so the board-file cleanup below can skip the app
                        // database, which sits in the same directory under a .db name.
                        string filename = GlobalState.AppDbFilepath;
                        string fileShortName = Path.GetFileName(filename);
                        string fileSchema = AppDatabaseSchema;

                        string boardFileSchema = BoardDataBaseSchema;

                        // The loop stops after pass 1 whether or not the schemas then match, so a
                        // fresh database is accepted without being checked again.
                        for (int iteration = 0; iteration != 2; ++iteration)
                        {
                                // Closing first releases the file handle, so File.Delete on the
                                // next pass can remove it.
                                if (m_db_app != null)
                                {
                                        m_db_app.Close();
                                        m_db_app = null;
                                }

                                // Pass 1 is reached only when the stored AppDbSchema differed from
                                // fileSchema on pass 0.
                                if (iteration == 1)
                                {
                                        Log.Warn(this, @"App global database out of date, dropping and retrying");
                                        File.Delete(GlobalState.AppDbFilepath);
                                        Log.Warn(this, @"{0} deleted".Fmt(GlobalState.AppDbFilepath));
                                }
                                else if (iteration != 0)
                                        throw new System.Exception(@"Failed to initialise the app global database");

                                // On pass 1 this creates an empty file, because the old one was
                                // just deleted.
                                m_db_app = new Database(filename, OpenFlags.SQLITE_DEFAULT_FLAGS);

                                // Get the schema version info or create a database the first time (if it doesn't exist).
                                using (var tx = m_db_app.NewTransaction())
                                {
					// Each insert uses OnInsertConstraint.Ignore, so a key that already has a row
					// keeps its stored value. The values here are defaults that are written only
					// when the row is missing. For a fresh file, AppDbSchema and BoardDbSchema get
					// the current schemas, which makes both checks below match.
					var savedVariables = m_db_app.CreateTable<SavedVariable>(OnCreateConstraint.Ignore);

					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.AppDbSchema, fileSchema),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.BoardDbSchema, boardFileSchema),
							OnInsertConstraint.Ignore);
					// The GUID is written only once per database file, so ClientGuid stays the
					// same across runs until the app database is rebuilt.
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.ClientGuid, Guid.NewGuid().ToString()),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.RequiredVersion, "0"),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.LatestVersion, "0"),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.UpgradeAppLink, ""),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.DeviceDetailsSent, bool.FalseString),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.FirstRunTutorialDone, bool.FalseString),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.EulaAccepted, bool.FalseString),
							OnInsertConstraint.Ignore);
					// The seed "0" is where the block allocation in MonotonicallyIncreasingId
					// starts.
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.MonotonicallyIncreasingId, "0"),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.MediaStoreFullPath, string.Empty),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.PushNotificationToken, string.Empty),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.LastHashkey, string.Empty),
							OnInsertConstraint.Ignore);
					savedVariables.Insert(
							new SavedVariable(SavedVariable.PK.LastActive, string.Empty),
							OnInsertConstraint.Ignore);

					// BoardInfo rows are keyed by user hashkey and hold each board's host and web
					// service addresses.
					m_db_app.CreateTable<DomainObjectService.BoardInfo>(OnCreateConstraint.Ignore);

					// All the defaults and both tables are committed together, so a half-seeded
					// settings table never persists.
					tx.Commit();
				}

				// A file that already existed under an older schema keeps its old AppDbSchema
				// value, because the insert above was ignored. The mismatch then sends control to
				// pass 1.
				var storedSchema = m_db_app.Get<SavedVariable>(SavedVariable.PK.AppDbSchema).Value;
				if (storedSchema == fileSchema)
					break;
			}

			// Clears the object caches for both types after the open, seed and possible rebuild,
			// so later reads start from the stored rows.
			m_db_app.FlushObjectCache(typeof(SavedVariable));
			m_db_app.FlushObjectCache(typeof(DomainObjectService.BoardInfo));

			// Check if the schema of the client database has changed
			//
			var boardSchema = m_db_app.Get<SavedVariable>(SavedVariable.PK.BoardDbSchema).Value;
			// After a rebuild of the app database, the stored value was just seeded with the
			// current board schema. In that case the existing board files are not deleted.
			if (boardSchema != boardFileSchema)
			{
				// Delete all *.db files, except the global db.
				Log.Warn(this, @"Board database schema changed. Deleting all local board caches");
				// Board files are named after the user hashkey with a .db extension in this same
				// directory (see BoardDbFilepath), so the *.db pattern matches all of them.
				var directory = new DirectoryInfo(GlobalState.AppBase.ApplicationDir);
				foreach (var file in directory.EnumerateFiles(@"*.db"))
				{
					// Every other *.db file in the directory is removed. Afterwards the stored
					// board schema is updated so the deletion does not repeat on the next start.
					if (file.Name != fileShortName)
					{
						Log.Warn(this, @"{0} deleted".Fmt(file.Name));
						File.Delete(file.FullName);
					}
				}

				// Update schema in database.
				m_db_app.Update(new SavedVariable(SavedVariable.PK.BoardDbSchema, boardFileSchema));
			}

			Log.Debug(this, @"App global database opened/created");
		}

		/// <summary>
		/// The schema of the app global database. This is stored in the global database. If there's a mismatch when the
		/// app starts, the global database is deleted and created afresh.
		/// </summary>
		private static string AppDatabaseSchema
		{
			// Any change to the text built here changes the stored comparison value, so on the
			// next start the app database is deleted and every setting returns to its default.
			get
			{
				var sb = new StringBuilder();

				// Raising this number forces a rebuild even when the tables are unchanged.
				sb.AppendLine(@"Version: {0}".Fmt(1));

				// For the tables.
				sb.AppendLine(Database.CreateTableString(typeof(SavedVariable), OnCreateConstraint.SqliteDefault));
				// Each key name and its integer value go into the schema, so renaming, adding or
				// renumbering a SavedVariable.PK entry also triggers a rebuild.
				var names = typeof(SavedVariable.PK).GetEnumNames();
				var values = typeof(SavedVariable.PK).GetEnumValues();
				// GetEnumNames and GetEnumValues return the members in the same order, so index i
				// pairs a name with its own value.
				for (int i = 0; i != names.Length; ++i)
					sb.AppendLine(@"{0}={1}".Fmt(names[i], (int)values.GetValue(i)));

				// The BoardInfo table definition is included because that table lives in the app
				// database too.
				sb.AppendLine(Database.CreateTableString(typeof(DomainObjectService.BoardInfo), OnCreateConstraint.SqliteDefault));

				// This multi-line text is appended to the schema string as well. Editing it
				// therefore rebuilds the app database, which resets EulaAccepted to False along
				// with every other setting.
				sb.AppendLine(@"1. INTRODUCTION
1.1 This End User Licence Agreement (“EULA”) is a contract between you and SyveDor Limited. This EULA applies to the application “SyveDor Mobile”, any patches or updates, and any User Generated Content (as explained in section 6). The “SyveDor Mobile” application will henceforth be referred to as the “App”.
1.2 If you are under 18 years of age, please ask your parent or guardian to review and approve this EULA on your behalf (in some countries people under the age of 18 cannot enter into contracts like this EULA on their own).
1.3 Your agreement to this EULA is confirmed by accepting it as part of the installation process of the App or using the App. Please do not proceed if you do not agree to this EULA.
1.4 If you believe this EULA is not complete in any respect, please contact us as soon as possible. If you do not do so within 30 days of installing or using the App, then you shall be considered to have agreed to the terms of this EULA.

2. ABOUT US
2.1 We are SyveDor Limited, a company incorporated in England and Wales (company number 0000000), with registered office at 1 Sample Street, London, AB1 2CD, United Kingdom. Any questions, complaints or claims with respect to the App can be directed to us by contacting us at +44 20 7946 0000 or contact@company.example

3. PATCHES, UPDATES AND CHANGES
3.1 From time to time, we may need to deploy or provide patches, updates, additional content or other modifications to the App (for example to add new features or to resolve software bugs). From time to time, we may also at our discretion remove or suspend access to particular features, content or other parts of the App.

4. INTELLECTUAL PROPERTY AND PRODUCT CLAIMS
4.1 The App, including the graphics, user interface, and other content, contains proprietary information and material that is protected by copyright and other laws including but not limited to intellectual property. You agree that we own or license all of this proprietary information and material and that you may not use or exploit any of it without our permission.
4.2 In the event of any third party claim that the App or your possession and use of that App infringes that third party’s intellectual property rights, we and not Apple will be solely responsible for the investigation, defence, settlement and discharge of any such intellectual property infringement claim.
4.3 SyveDor Limited is responsible for addressing any claims by you or any third party relating to the Licensed Application or your possession and/or use of the App, including, but not limited to: (i) product liability claims; (ii) any claim that the Licensed Application fails to conform to any applicable legal or regulatory requirement; and (iii) claims arising under consumer protection or similar legislation
This does not cover the User Generated Content, which is addressed below.

5. USER GENERATED CONTENT
5.1 As part of the App you can add and upload content to our servers for moderators and other research owners or contributors to view (“User Generated Content” or “UGC”). Any User Generated Content you create is your property and you represent and warrant that:
(a) it is your own work (i.e. you have not copied it);
(b) you have not made the UGC to be deliberately offensive and the UGC is not defamatory, abusive, or pornographic in nature, and does not infringe any applicable laws;
(c) the content you upload is intended to be shared with the initiator of the research project, and may be shared with other participants of the research project, so to enable us to present them with this data you grant SyveDor Ltd an irrevocable, worldwide, non-exclusive, royalty-free licence to use, reproduce, distribute, modify, adapt, publish, translate, prepare derivative works of and display the UGC and you waive any and all moral or similar rights you may have over the UGC;
(d) you understand that the UGC you add may be removed at any point for any reason by us, or moderators of the project; and
You will indemnify and hold harmless SyveDor Limited for all damages, costs and expenses incurred for breaching theses warranties.

6. PRIVACY POLICY
6.1 You confirm that you have read and agreed with the SyveDor privacy policy.

7. WHAT YOU MUST NOT DO
7.1 You must not do or attempt to do (either yourself or via someone else) any of the following:
(a) to use the App for any purpose except the intended purpose of taking part in research studies (e.g. you may not use the App for commercial gain);
(b) except as authorised by us in this EULA (or as permitted by law) to copy, rent, sub-license, loan, modify, adapt, merge, translate, reverse engineer, decompile, disassemble the software included in the App or create adaptations of the App or derivative works based on the App (excluding User Generated Content); or
(c) to hack, distribute, modify, transmit, harm, or misuse the App.

8. WARRANTIES AND LIMITATION OF LIABILITY REGARDING THE APP
8.1 We warrant that: (i) we have the right to enter this EULA and to grant you the licence to use the App set out in section 3; (ii) we will use reasonable skill and care to give you access to the App; and (iii) we will use reasonable endeavours to comply with applicable laws in the performance of our obligations under this EULA.
8.2 Please also note that:
(a) we provide the App for research purposes, on an ‘as is’ basis. This means that we make no warranties about the features, content or other parts of the App;
(b) we make no warranties that the App is of satisfactory quality or fit for purpose; and
(c) we make no warranties regarding the App’s operation or that it will be error free.
8.3 The terms set out above do not limit any consumer rights which we cannot exclude under applicable law, nor do they exclude or limit our liability for death or personal injury resulting from our negligence or for any fraudulent representation. In the event that the App fails to comply with the warranties set out above or any other applicable warranty (whether express or implied by law), we will be solely liable to you to the extent that warranty has not been validly excluded.
8.4 In the event of any failure of the App to conform to any applicable warranty you may notify Apple, and Apple will refund the purchase price for the App to that player. Otherwise, to the maximum extent permitted by applicable law, Apple will have no other warranty obligation whatsoever with respect to the App, and any other claims, losses, liabilities, damages, costs or expenses attributable to any failure to conform to any warranty will be our sole responsibility.

9. TERMINATION
9.1 If you breach a term of this EULA, then we, or moderators acting on our behalf, may cancel or suspend your access to the App without notice.

10. GENERAL
10.1 This EULA governs our relationship with you. It does not create any rights for any other person, unless otherwise expressly stated in this Agreement.

11. LEGAL COMPLIANCE
11.1 You represent and warrant that (i) you are not located in a country that is subject to a U.S. Government embargo, or that has been designated by the U.S. Government as a “terrorist supporting” country; and (ii) you are not listed on any U.S. Government list of prohibited or restricted parties.

12. GOVERNING LAW
12.1 You and we agree that your use of the App, and this EULA, shall be governed by and interpreted according to the laws of England and Wales and that any dispute regarding this EULA shall be heard exclusively by the courts of England and Wales.

13. CHANGES TO THIS EULA
13.1 We may vary this EULA as and when we consider it appropriate or necessary for legal reasons or to reflect changes in the App. If so, we will make the revised EULA available along with any App updates. By installing updates to the App, you are agreeing to any changes to the EULA that were published along with the update.

THE REMAINING SECTIONS (14, 15) ARE FOR iOS APPLICATION VERSION ONLY

14. USING THE APP
14.1 In return for your acceptance of the terms of this EULA, we give you a licence to download and use the App on any iPhone, iPod or iPad device that you own or control and as permitted by the Usage Rules set forth in the App Store Terms of Service.
14.2 This licence is for your personal use only (i.e. not for other people and not for commercial gain). We can terminate this licence in certain circumstances, which are explained above. This licence is ‘non-exclusive’, meaning that we can grant similar licences to other people as well. It is also ‘non-transferable’, meaning it cannot be given to anyone else.

15. THIRD PARTY BENEFICIARY
15.1 You and we agree that this EULA is an agreement concluded between us alone and not by Apple. We are solely responsible to you for the App and its content, so if you require maintenance or support services or have any questions or complaints please contact SyveDor Limited and not Apple, since Apple has no obligation whatsoever to furnish any such services with respect to the App.
15.2 Apple and its subsidiaries are a third party beneficiary of this EULA. Following your acceptance of this EULA, Apple will have the right (and will be deemed to have accepted the right) to enforce the EULA against you as a third party beneficiary thereof.
");

				// The result is compared with the stored value as a whole string.
				return sb.ToString();
			}
		}

		/// <summary>
		/// The schema of a board database. This is stored in the global database. If there's a mismatch when the
		/// app starts, the cached board databases are deleted and fresh data is downloaded then stored in a new instance of board
		/// database.
		/// </summary>
		private static string BoardDataBaseSchema
		{
			// The table set listed here must match the tables InitBoardDatabase creates. Otherwise
			// a changed table would not trigger deletion of the old board files.
			get
			{
				var sb = new StringBuilder();

				// Raising this number deletes all cached board files on the next start, even when
				// no table definition changed.
				sb.AppendLine(@"Version: {0}".Fmt(9));

				// For the domain tables.
				foreach (var t in DomTypes)
					sb.AppendLine(Database.CreateTableString(t, OnCreateConstraint.SqliteDefault));

				// For the pending tables.
				foreach (var t in PendingTypes)
					sb.AppendLine(Database.CreateTableString(t, OnCreateConstraint.SqliteDefault));

				// For the local database tables.
				sb.AppendLine(Database.CreateTableString(typeof(DomainObjectService.LatestUpdate), OnCreateConstraint.SqliteDefault));

				// This value is compared in InitAppDatabase with the BoardDbSchema row of the app
				// database.
				return sb.ToString();
			}
		}

		/// <summary>
		/// Parses the GUID seeded when the app database was created. Guid.Parse throws if the
		/// stored text is not a GUID.
		/// </summary>
		private System.Guid ClientGuid
		{
			get { return System.Guid.Parse(m_db_app.Get<SavedVariable>(SavedVariable.PK.ClientGuid).Value); }
		}

                /// <summary>
                /// Reads and writes the BoardInfo row of the current user in the app database, so
                /// the value follows CurrentHashkey.
                /// </summary>
                public string BoardHost
                {
                        get
                        {
                                // With no row for the current hashkey, for example before
                                // InitBoardDatabase has run for a user, the getter returns an
                                // empty string.
                                var boardInfo = m_db_app.Find<BoardInfo>(CurrentHashkey);
                                // A stored value that is empty or a well-formed absolute URI is
                                // returned as it is. Anything else is logged and reported as
                                // empty, for example a value without a scheme such as
                                // "board.local".
                                if (boardInfo == null)
                                        return string.Empty;
                                else if (! boardInfo.BoardHost.IsNullOrEmpty() && ! Uri.IsWellFormedUriString(boardInfo.BoardHost, UriKind.Absolute))
                                {
                                        Log.Warn(this, @"Invalid board host address ({0}) read from local db".Fmt(boardInfo.BoardHost));
                                        return string.Empty;
                                }
                                return boardInfo.BoardHost;
                        }
                        set
                        {
				// Unlike the getter, the setter requires the BoardInfo row to exist.
				// InitBoardDatabase inserts that row for every hashkey it opens.
				var boardInfo = m_db_app.Find<BoardInfo>(CurrentHashkey);
                                if (boardInfo == null)
                                        throw new System.Exception(@"BoardInfo not found for current hashkey {0}.".Fmt(CurrentHashkey));

                                var prev = boardInfo.BoardHost;

                                var newValue   = MakeCleanAddress(value);
                                // An empty cleaned value leaves the stored host untouched, so this
                                // setter cannot clear the address. An unchanged value skips the
                                // write.
                                if (!newValue.IsNullOrEmpty() && newValue != prev)
                                {
                                        Log.Warn(null, @"Board Host Address changed:{0}  from: {1}{0}    to: {2}".Fmt(Environment.NewLine, prev, newValue));

                                        boardInfo.BoardHost = newValue;

                                        m_db_app.Update(boardInfo);
                                }
                        }
                }

                /// <summary>
                /// Gets or sets the address of the board's web service.
                /// </summary>
                public string WebServiceAddress
                {
                        // Works like BoardHost but on the WebServiceAddress column of the same
                        // row.
                        get
                        {
                                var boardInfo = m_db_app.Find<BoardInfo>(this.CurrentHashkey);
                                if (boardInfo == null)
                                        return string.Empty;
                                else if (! boardInfo.WebServiceAddress.IsNullOrEmpty() && !Uri.IsWellFormedUriString(boardInfo.WebServiceAddress, UriKind.Absolute))
                                {
                                        Log.Warn(this, @"Invalid web service address ({0}) read from local db".Fmt(boardInfo.WebServiceAddress));
                                        return string.Empty;
                                }
                                return boardInfo.WebServiceAddress;
                        }
                        set
                        {
				// The row is required to exist, as in the BoardHost setter.
				var boardInfo = m_db_app.Find<BoardInfo>(CurrentHashkey);
                                if (boardInfo == null)
                                        throw new System.Exception(@"BoardInfo not found for current hashkey {0}.".Fmt(CurrentHashkey));

                                // The previous value comes from the getter, so an invalid stored
                                // address compares as empty.
                                var prev = WebServiceAddress;

                                // The service path is appended after cleaning, so the stored value
                                // is the cleaned base address followed by
                                // "MobileBulletService/mobilebullet.svc". Callers pass only the
                                // base address.
                                var newValue = MakeCleanAddress(value) + @"MobileBulletService/mobilebullet.svc";
                                if (!newValue.IsNullOrEmpty() && newValue != prev)
                                {
                                        Log.Warn(null, @"Web Service Address changed:{0}  from: {1}{0}    to: {2}".Fmt(Environment.NewLine, prev, newValue));

                                        boardInfo.WebServiceAddress = newValue;

                                        m_db_app.Update(boardInfo);
                                }
                        }
                }

                /// <summary>
                /// Returns the version of the app the server requires.
                /// </summary>
                public int MobileAppRequiredVersion
                {
                        // Parses the stored text, which is "0" until something else updates it.
                        // int.Parse throws on non-numeric text.
                        get { return int.Parse(m_db_app.Get<SavedVariable>(SavedVariable.PK.RequiredVersion).Value); }
                }

                /// <summary>
                /// Returns the latest version of the app known to the server.
                /// </summary>
                public int MobileAppLatestVersion
                {
                        // Same storage and parsing as MobileAppRequiredVersion, with the same "0"
                        // default.
                        get { return int.Parse(m_db_app.Get<SavedVariable>(SavedVariable.PK.LatestVersion).Value); }
                }

                public bool FirstRunTutorialDone
                {
                        // The stored text is bool.FalseString by default, and the setter writes
                        // "True" or "False", both of which bool.Parse accepts.
                        get { return bool.Parse(m_db_app.Get<SavedVariable>(SavedVariable.PK.FirstRunTutorialDone).Value); }
                        set
                        {
                                Log.Debug(this, @"Setting First-Run-Tutorial-Viewed flag to {0}".Fmt(value));
                                m_db_app.Update(new SavedVariable(SavedVariable.PK.FirstRunTutorialDone, value.ToString(CultureInfo.InvariantCulture)));
                        }
                }

                public bool EulaAccepted
                {
                        get { return bool.Parse(m_db_app.Get<SavedVariable>(SavedVariable.PK.EulaAccepted).Value); }
                        set
                        {
                                Log.Debug(this, @"Setting Eula Accepted flag to {0}".Fmt(value));
                                m_db_app.Update(new SavedVariable(SavedVariable.PK.EulaAccepted, value.ToString(CultureInfo.InvariantCulture)));
                        }
                }

                public bool DeviceDetailsSent
                {
                        // Same storage rules as FirstRunTutorialDone.
                        get { return bool.Parse(m_db_app.Get<SavedVariable>(SavedVariable.PK.DeviceDetailsSent).Value); }
                        set
                        {
                                Log.Debug(this, @"Setting Device Details Sent flag to {0}".Fmt(value));
                                m_db_app.Update(new SavedVariable(SavedVariable.PK.DeviceDetailsSent, value.ToString(CultureInfo.InvariantCulture)));
                        }
                }

		public string PushNotificationToken
		{
			// Stored and returned as it is, with an empty default.
			get { return m_db_app.Get<SavedVariable>(SavedVariable.PK.PushNotificationToken).Value; }
			set { m_db_app.Update(new SavedVariable(SavedVariable.PK.PushNotificationToken, value)); }
		}

                /// <summary>
                /// Hands out ids from an in-memory block and touches the database only when a block
                /// runs out. Each refill reads the stored value N, uses N as the next id, and
                /// stores N + 1000, reserving the block N to N + 999.
                /// </summary>
                public long MonotonicallyIncreasingId
                {
                        get
                        {
                                // The pre-increment means each call advances the cached id before
                                // comparing it with the block end.
                                if (++m_CachedMonotonicallyIncreasingId < m_CachedMonotonicallyIncreasingIdMax)
                                        return m_CachedMonotonicallyIncreasingId;

                                // Get and reset the published value...
				m_CachedMonotonicallyIncreasingId = long.Parse(m_db_app.Get<SavedVariable>(SavedVariable.PK.MonotonicallyIncreasingId).Value);
                                // For example, with the seeded "0" the refill returns 0, stores
                                // 1000, and the following calls return 1 through 999. The call
                                // after that reads 1000 and stores 2000.
                                m_CachedMonotonicallyIncreasingIdMax = m_CachedMonotonicallyIncreasingId + 1000;
                                // The block end is saved before any id in the block is used. After
                                // a restart, ids therefore continue from the saved value: unused
                                // ids of the last block are skipped and none are repeated.
                                m_db_app.Update(new SavedVariable(SavedVariable.PK.MonotonicallyIncreasingId, m_CachedMonotonicallyIncreasingIdMax.ToString(CultureInfo.InvariantCulture)));

                                return m_CachedMonotonicallyIncreasingId;
                        }
                }

                public string UpgradeAppLink
                {
                        get { return m_db_app.Get<SavedVariable>(SavedVariable.PK.UpgradeAppLink).Value; }
                }

		/// <summary>
		/// The result has the form "VLMobileApp/&lt;app version&gt; (&lt;OS name&gt; &lt;OS
		/// version&gt;; &lt;manufacturer&gt; &lt;model&gt;)", with values taken from
		/// GlobalState.AppBase.
		/// </summary>
		public string UserAgentString()
		{
			return @"VLMobileApp/{0} ({1} {2}; {3} {4})".Fmt(
					GlobalState.AppBase.AppVersionString,
					GlobalState.AppBase.OSName,
					GlobalState.AppBase.OSVersionString,
					GlobalState.AppBase.DeviceManufacturer,
					GlobalState.AppBase.DeviceModel);
		}

                /// <summary>
                /// Creates a board database filepath, given a hash key.
                /// </summary>
                /// <param name="hashkey">The hash key of the board.</param>
                /// <returns>Returns string.Empty if the hashkey is empty; otherwise returns a filepath</returns>
                internal static string BoardDbFilepath(string hashkey)
                {
                        // For example, a hashkey "abc" gives ApplicationDir/abc.db. That directory
                        // is the one InitAppDatabase scans when it deletes board files after a
                        // board schema change.
                        return hashkey.IsNullOrEmpty() ? string.Empty : Path.Combine(GlobalState.AppBase.ApplicationDir, hashkey + @".db");
                }

                /// <summary>
                /// Called internally when the user changes.
                /// Closes the current board database, if any.
                /// Also, because the hashkey has changed, a new board database is opened or created.
                /// </summary>
		/// <param name="hashkey">The hashkey of the user.</param>
		internal void InitBoardDatabase(string hashkey)
		{
			// The closing sequence runs first, so even a switch to the same hashkey closes and
			// reopens the database.
			if (m_db_board != null)
			{	
                                // The path is taken from CurrentHashkey before that key is
                                // cleared, so observers are told which file is closing.
                                var boardDbFilepath = BoardDbFilepath(CurrentHashkey);

				// Notify observers that board db will close.
                                RaiseBoardClosing(boardDbFilepath);
				
				// The handler is detached before Close, so a closed database no longer reaches
				// HandleDbDataChanged.
				m_db_board.DataChanged -= HandleDbDataChanged;
				m_db_board.Close();
				m_db_board = null;
				CurrentHashkey = string.Empty;
				// The cached board and participant objects came from the closing database, so they
				// are cleared together with the general caches.
				m_CachedCurrentBoard = null;
				m_CachedCurrentBoardParticipant = null;
				m_CachedCurrentParticipant = null;
				m_CachedSystemUserParticipant = null;

				EmptyCaches();

				// Notify observers that board db is closed.
				RaiseBoardClosed();
			}

                        // An empty hashkey means logout: the old database is closed and no new one
                        // is opened.
                        if (hashkey != string.Empty)
                        {
                                var boardDbFilepath = BoardDbFilepath(hashkey);

				// A missing BoardInfo row is created. Insert with Ignore keeps an existing row, so
				// the BoardHost and WebServiceAddress setters do not throw for this user
				// afterwards.
				var boardInfo = m_db_app.Find<BoardInfo>(hashkey) ?? new BoardInfo { Hashkey = hashkey };
				m_db_app.Insert(boardInfo, OnInsertConstraint.Ignore);

				Log.Info(this, "\n*** User Changed ***\n"
					+ "User Hashkey: {0}\n".Fmt(hashkey)
					+ "Board Host: {0}\n".Fmt(boardInfo.BoardHost)
					+ "WebService: {0}".Fmt(boardInfo.WebServiceAddress));

				// Board DB changed. Open/create a new one with the hashkey as name.
				m_db_board = new Database(boardDbFilepath, Peltadex.Mobile.Sqlite.OpenFlags.SQLITE_DEFAULT_FLAGS);
				// Every domain object read from this database is flagged readonly, and the write
				// hook rejects such objects. An object read here therefore cannot be written back
				// as it is.
				m_db_board.ReadItemHook = MarkDomTypesAsReadonly;
				m_db_board.WriteItemHook = CheckDomTypesAreWritable;
				m_db_board.DataChanged += HandleDbDataChanged;

				// Tables are created with Ignore in one transaction. An existing file keeps its
				// data and a new file gets all tables at once.
				using (var tx = m_db_board.NewTransaction())
				{
					foreach (var type in DomTypes)
						m_db_board.CreateTable(type, null, OnCreateConstraint.Ignore);

					foreach (var type in PendingTypes)
						m_db_board.CreateTable(type, null, OnCreateConstraint.Ignore);

					m_db_board.CreateTable<DomainObjectService.LatestUpdate>(OnCreateConstraint.Ignore);

					tx.Commit();
				}

				// CurrentHashkey is set only after the tables exist, so code reading it never sees
				// a key whose database is half-created.
				CurrentHashkey = hashkey;

				// Cache capacity is set for the domain types only. Pending types and LatestUpdate
				// keep the database's default behaviour.
				foreach (var type in DomTypes)
					m_db_board.SetObjectCacheCapacity(type, MaxCachedDomainObjects);

                                // The purges run on the new database before observers hear of it.
                                // Then BoardOpenedOrClosed (Opened) is raised, followed by the
                                // data-updated event.
                                PurgePending();
                                PurgeCapturedAttachmentsDirectory();

				// Notify observers that board db is open.
				RaiseBoardOpened(boardDbFilepath);

				// Notify observers that there is new data to display. This will be done after the BoardOpenedOrClosed event is raised.
				RaiseDataUpdatedEvent();
			}
			else
			{
				Log.Info(this, "\n*** User Logged Out ***\n");
			}
		}

		/// <summary>
		/// A lock-free add and remove for the static event field. Each accessor builds a new
		/// delegate from the value it read and installs it with Interlocked.CompareExchange. If
		/// another thread changed the field in between, the exchange fails and the loop retries
		/// with the newer delegate, so concurrent subscriptions are not lost.
		/// </summary>
		internal static event EventHandler<BoardOpenedOrClosedEventArgs> BoardOpenedOrClosed
		{
			add
			{
				EventHandler<BoardOpenedOrClosedEventArgs> current = m_BoardOpenedOrClosed;
				EventHandler<BoardOpenedOrClosedEventArgs> previous;
				do
				{
					previous = current;
					var combined = (EventHandler<BoardOpenedOrClosedEventArgs>)Delegate.Combine(previous, value);
					// CompareExchange returns the field value before the exchange. It equals
					// previous only when the swap happened.
					current = Interlocked.CompareExchange(ref m_BoardOpenedOrClosed, combined, previous);
				} while (current != previous);
			}
			remove
			{
				EventHandler<BoardOpenedOrClosedEventArgs> current = m_BoardOpenedOrClosed;
				EventHandler<BoardOpenedOrClosedEventArgs> previous;
				do
				{
					previous = current;
					// Delegate.Remove returns null when the last handler is removed, which leaves
					// the field null for the raise methods' checks.
					var reduced = (EventHandler<BoardOpenedOrClosedEventArgs>)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref m_BoardOpenedOrClosed, reduced, previous);
				} while (current != previous);
			}
		}

		/// <summary>
		/// The event is static, but the sender is this service instance, and the arguments carry
		/// the state and the database path.
		/// </summary>
		private void RaiseBoardOpened(string boardDbFilepath)
		{
			Log.Info(this, @"Board database opened: {0}".Fmt(boardDbFilepath));
			
			// m_BoardOpenedOrClosed is read twice here, so a handler removed on another thread between the null check
			// and the call can still leave the call running on a null delegate.
			if (m_BoardOpenedOrClosed == null)
				return;

			m_BoardOpenedOrClosed(this, new BoardOpenedOrClosedEventArgs(EOpenState.Opened, boardDbFilepath));
		}

		/// <summary>
		/// Raised while m_db_board is still open, so handlers can still use the board database
		/// before it closes.
		/// </summary>
		private void RaiseBoardClosing(string boardDbFilepath)
		{
			Log.Info(this, @"Board database closing");

			if (m_BoardOpenedOrClosed == null)
				return;

			m_BoardOpenedOrClosed(this, new BoardOpenedOrClosedEventArgs(EOpenState.Closing, boardDbFilepath));
		}

		/// <summary>
		/// No path is passed because the database is already closed and CurrentHashkey has been
		/// cleared.
		/// </summary>
		private void RaiseBoardClosed()
		{
			Log.Info(this, @"Board database closed");

			if (m_BoardOpenedOrClosed == null)
				return;
			
                        m_BoardOpenedOrClosed(this, new BoardOpenedOrClosedEventArgs(EOpenState.Closed, string.Empty));
		}

                /// <summary>
                /// Installed as the ReadItemHook of the board database. Only MobileBaseData items
                /// get the flag. Any other item is returned unchanged.
                /// </summary>
                private object MarkDomTypesAsReadonly(object item)
                {
                        var data = item as MobileBaseData;
                        if (data != null) data.SetReadonlyFlag(true);
                        return item;
                }

                /// <summary>
                /// Installed as the WriteItemHook. It throws for a MobileBaseData item still
                /// flagged readonly from a read, and passes every other item through.
                /// </summary>
                private object CheckDomTypesAreWritable(object item)
                {
                        var data = item as MobileBaseData;
                        if (data != null && data.Readonly)
                        {
                                // Error attempting to write a domain object just read from the db...
                                throw new System.Exception(@"Attempt to write a readonly domain object to the database");
                        }
                        return item;
                }

                public TDOMType Find<TDOMType>(int id, bool latest = true) where TDOMType : MobileBaseData
                {
                        // With latest true, the found object goes through GetLatest. With latest
                        // false, the stored row is returned as it is.
                        return latest ? m_db_board.Find<TDOMType>(id).GetLatest() : m_db_board.Find<TDOMType>(id);
                }

                public TDOMType Get<TDOMType>(int id, bool latest = true) where TDOMType : MobileBaseData
                {
                        // Uses the same lookup as Find, but turns a null result into an exception
                        // naming the type and id.
                        var o = Find<TDOMType>(id, latest);
                        if (o == null)
                                throw new System.Exception(@"No {0} found with id: {1}".Fmt(typeof(TDOMType).Name, id));
                        return o;
                }

                public IEnumerable<TDOMType> GetAll<TDOMType>(bool latest = true, bool includeSendFailed = false) where TDOMType : MobileBaseData
                {
			// Builds the expression x => true so the full-table query goes through the same
			// pending-merge path as GetWhere.
			var param = Expression.Parameter(typeof(TDOMType), "x");
			return GetWhere<TDOMType>(Expression.Lambda<Func<TDOMType, bool>>(Expression.Constant(true), param), latest, includeSendFailed);
                }

                /// <summary>
                /// Queries the base table of TDOMType and its pending table, if one exists. With
                /// latest true, both results go to ReduceToLatest. Otherwise the base rows come
                /// first, then the pending rows.
                /// </summary>
                public IEnumerable<TDOMType> GetWhere<TDOMType>(Expression<Func<TDOMType, bool>> pred, bool latest = true, bool includeSendFailed = false) where TDOMType : MobileBaseData
                {
			// First try if it's a pending type...
			bool isPending = typeof(TDOMType).Inherits(typeof(IPendingDataCore));

			// A pending type is queried only in its own table. A base type looks up its pending
			// counterpart, which may be null when the type has none.
			var pendingType = isPending ? typeof(TDOMType) : IPending.GetPendingType(typeof(TDOMType));

			// If there are pending tables of the specified typed, then do a query on them...
			IEnumerable pendingList = null;
			// By default, pending rows whose SendState is SendFailed are filtered out.
			// includeSendFailed keeps them.
			if (pendingType != null)
				pendingList = includeSendFailed ? (IEnumerable)m_db_board.Table(pendingType).Where(pred) : m_db_board.Table(pendingType).Where(pred).Where<IPendingDataCore>(x => x.SendState != IPending.SendState.SendFailed);

			// If the original type is not pending (else the data is in pendingList), then do a query on it as well...
			IEnumerable list = null;
			// A pending TDOMType has no separate base table, so list stays null and only
			// pendingList holds results.
			if (!isPending)
				list = m_db_board.Table<TDOMType>().Where(pred);
			
			// ReduceToLatest receives both sequences, and either may be null.
			if (latest)
				return ReduceToLatest<TDOMType>(list, pendingList);

			// Without reduction the lists are materialised into one List, so the queries run here
			// and not when the caller enumerates.
			var collection = new List<TDOMType>();
			if (list != null)
				collection.AddRange(list.Cast<TDOMType>());
			if (pendingList != null)
				collection.AddRange(pendingList.Cast<TDOMType>());
			return collection;
		}
	}
}
