/*
 * Works out which cash appointments not yet moved to accounting fall into a chosen calendar year,
 * booking year or month, and shows the period and counts in labelControl1. Each getMetaData
 * overload opens its own unit of work and loads all tblCashTermine. It keeps those with
 * inBuchhaltungUebertragen false, then those in the period, then, when veranstalter is set, those
 * with that VeranstalterAdresse. The first and last dates found go into the shared dateMin and
 * dateMax fields. The two later overloads also keep the selection in gewaehlteTermine and pick the
 * date field by the configured mode. Create_Buchungsstapel builds and then saves a booking batch
 * once base data exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.Xpo;
using K3Daten;

namespace BMDSchnittstelle
{
	public partial class frmBMDSchnittstelle : DevExpress.XtraEditors.XtraForm
	{
		#region Metadaten ermitteln
		/// <summary>
		/// Ermittelt Zeitraum und unverarbeitete Buchungen für die BMD Schnittstelle jahrgangsweise
		/// </summary>
		/// <param name="year"></param>
		private void getMetaData(string year)
		{
			// Every overload returns at once while noLoad is set, leaving dateMin, dateMax,
			// BuchungsJahre and the label unchanged.
			if (noLoad) { return; }

			using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
			{
				using (XPCollection<tblCashTermine> termine = new XPCollection<tblCashTermine>(uow))
				{
					termine.Load();
					// Convert.ToInt16 throws on a year text that is not a whole number. The upper
					// bound is midnight of the last day, so an entry with a later time on that day
					// is not matched.
					DateTime dateMinThisYear = DateTime.Parse("01.01." + Convert.ToInt16(year).ToString());
					DateTime dateMaxThisYear = DateTime.Parse("31.12." + Convert.ToInt16(year).ToString());
					// The count is taken after the filter but before any period restriction, so it
					// covers all unprocessed entries, not just this year's.
					termine.Filter = CriteriaOperator.Parse("inBuchhaltungUebertragen = false");
					unverarbeitetInsgesamt = termine.Count;
					IEnumerable<tblCashTermine> thisDate = termine.Where(cash => cash.dokErstelltAm >= dateMinThisYear && cash.dokErstelltAm <= dateMaxThisYear);
					if(veranstalter != null) { thisDate = thisDate.Where(c => c.VeranstalterAdresse == veranstalter); }					

					try
					{
						// Min and Max throw on an empty selection, and the catch then sets both
						// bounds to the fixed fallback date.
						dateMin = thisDate.Min(x => x.dokErstelltAm);
						dateMax = thisDate.Max(x => x.dokErstelltAm);
					}
					catch
					{
						dateMin = DateTime.Parse("01.01.1753");
						dateMax = DateTime.Parse("01.01.1753");
					}
					// Adds one year string per step, starting at the later of the first found date
					// and the year start, while the step date is before today. Example: first
					// entry in mid-year Y and today two and a half years later gives Y, Y+1 and
					// Y+2. Nothing checks BuchungsJahre for an existing entry first.
					for (DateTime DateSet = dateMin < dateMinThisYear ? dateMinThisYear : dateMin; DateSet < DateTime.Today; DateSet = DateSet.AddYears(1))
					{
						String strGJahr = DateSet.Year.ToString();
						BuchungsJahre.Add(strGJahr);
					}
					labelControl1.Text = "<b>erster Tag: </b> " + dateMin.ToShortDateString() + "</br></br><b>letzter Tag: </b>" + dateMax.ToShortDateString() + "</br></br><b>unverarbeitete Buchungen: </b>" + unverarbeitetInsgesamt.ToString();
				}
			}
		}

		/// <summary>
		/// Ermittelt Zeitraum und unverarbeitete Buchungen für die BMD-Schnittstelle jahrgangsweise
		/// </summary>
		/// <param name="year"></param>
		/// <param name="startBuchungsjahr"></param>
		private void getMetaData(string year, DateTime startBuchungsjahr)
		{
			if (noLoad) { return; }
			
			DateTime dateMinThisMonth = startBuchungsjahr;
			DateTime dateMaxThisMonth = startBuchungsjahr.AddDays(-1);
			// Takes the first six characters of the start date's short-date text, which with a
			// dd.MM.yyyy format is the day-and-month prefix with its trailing dot. Appending year
			// then gives the period start.
			string s = startBuchungsjahr.ToShortDateString().Substring(0, 6);
			string e = dateMaxThisMonth.ToShortDateString().Substring(0, 6);
			using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
			{
				using (XPCollection<tblCashTermine> termine = new XPCollection<tblCashTermine>(uow))
				{
					termine.Load();
					DateTime dateMinThisYear = DateTime.Parse(s + Convert.ToInt16(year).ToString());
					// Example: a prefix of 01.04. with year Y gives a period from 01.04.Y to
					// 31.03.Y+1.
					DateTime dateMaxThisYear = dateMinThisYear.AddYears(1).AddDays(-1);
					termine.Filter = CriteriaOperator.Parse("inBuchhaltungUebertragen = false");
					// Unlike the monthly overload, this count is never narrowed, so the label
					// reports all unprocessed entries.
					unverarbeitetInsgesamt = termine.Count;

					// The configured mode decides whether the period is matched on dokErstelltAm
					// or on Ausfuehrungstermin, and the same field then supplies dateMin and
					// dateMax.
					if (PropertiesClass.SchnittstellenDatumsEintrag == PropertiesForBMD.rechnungsdatumModus.nutzeDatumDokumentenErstellung)
					{
						gewaehlteTermine = termine.Where(cash => cash.dokErstelltAm >= dateMinThisYear && cash.dokErstelltAm <= dateMaxThisYear);
						if (veranstalter != null) { gewaehlteTermine = gewaehlteTermine.Where(c => c.VeranstalterAdresse == veranstalter); }						
						try
						{
							dateMin = gewaehlteTermine.Min(x => x.dokErstelltAm);
							dateMax = gewaehlteTermine.Max(x => x.dokErstelltAm);
						}
						catch
						{
							dateMin = DateTime.Parse("01.01.1753");
							dateMax = DateTime.Parse("01.01.1753");
						}
					}
					else
					{
						gewaehlteTermine = termine.Where(cash => cash.Ausfuehrungstermin >= dateMinThisYear && cash.Ausfuehrungstermin <= dateMaxThisYear);
						if (veranstalter != null) { gewaehlteTermine = gewaehlteTermine.Where(c => c.VeranstalterAdresse == veranstalter); }
						try
						{
							dateMin = gewaehlteTermine.Min(x => x.Ausfuehrungstermin);
							dateMax = gewaehlteTermine.Max(x => x.Ausfuehrungstermin);
						}
						catch
						{
							dateMin = DateTime.Parse("01.01.1753");
							dateMax = DateTime.Parse("01.01.1753");
						}
					}
					// The label shows the period bounds, not the first and last entry found.
					labelControl1.Text = "<b>erster Tag: </b> " + dateMinThisYear.ToShortDateString() + "</br></br><b>letzter Tag: </b>" + dateMaxThisYear.ToShortDateString() + "</br></br><b>unverarbeitete Buchungen: </b>" + unverarbeitetInsgesamt.ToString();
				}
			}
		}

		/// <summary>
		/// Ermittelt Zeitraum und unverarbeitete Buchungen für die BMD-Schnittstelle monatsweise
		/// </summary>
		/// <param name="year"></param>
		/// <param name="startBuchungsjahr"></param>
		/// <param name="month"></param>
		private void getMetaData(string year, DateTime startBuchungsjahr, string month)
		{						
			if (noLoad) { return; }

			DateTime monthStart = startBuchungsjahr;
			DateTime monthEnd = startBuchungsjahr.AddDays(-1);
			string monthStartString = string.Empty;
			string monthEndString = string.Empty;
			// Column 2 holds the key compared with month, and columns 3 and 4 hold the start and
			// end day-and-month text. If several rows match, the last one wins; if none does, the
			// bound strings stay empty.
			foreach (DataRow row in Monate.Rows)
			{
				if (row[2].ToString() == month)
				{
					monthStart = DateTime.Parse(row[3].ToString() + "." + year);
					monthEnd = DateTime.Parse(row[4].ToString() + "." + year);
					monthStartString = row[3].ToString();
					monthEndString = row[4].ToString();
				}
			}
				
			using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
			{
				using (XPCollection<tblCashTermine> termine = new XPCollection<tblCashTermine>(uow))
				{
					termine.Load();
					// Rebuilt from the row text, with the year passed through Convert.ToInt16 so
					// it is written as a plain number.
					DateTime dateMinThisYear = DateTime.Parse(monthStartString + "." + Convert.ToInt16(year).ToString());
					DateTime dateMaxThisYear = DateTime.Parse(monthEndString + "." + Convert.ToInt16(year).ToString());
					termine.Filter = CriteriaOperator.Parse("inBuchhaltungUebertragen = false");
					unverarbeitetInsgesamt = termine.Count;
					// Preset so that the Ausfuehrungstermin branch, which checks Any instead of
					// catching, keeps the fallback date when nothing falls into the month.
					dateMin = DateTime.Parse("01.01.1753");
					dateMax = DateTime.Parse("01.01.1753");
					if (PropertiesClass.SchnittstellenDatumsEintrag == PropertiesForBMD.rechnungsdatumModus.nutzeDatumDokumentenErstellung)
					{
						gewaehlteTermine = termine.Where(cash => cash.dokErstelltAm >= dateMinThisYear && cash.dokErstelltAm <= dateMaxThisYear);
						if (veranstalter != null) { gewaehlteTermine = gewaehlteTermine.Where(c => c.VeranstalterAdresse == veranstalter); }
						// Overwrites the overall count, so here the label reports only the month's
						// unprocessed entries.
						unverarbeitetInsgesamt = gewaehlteTermine.Count();

						try
						{
							dateMin = gewaehlteTermine.Min(x => x.dokErstelltAm);
							dateMax = gewaehlteTermine.Max(x => x.dokErstelltAm);
						}
						catch
						{
							dateMin = DateTime.Parse("01.01.1753");
							dateMax = DateTime.Parse("01.01.1753");
						}
					}
					else
					{
						gewaehlteTermine = termine.Where(cash => cash.Ausfuehrungstermin >= dateMinThisYear && cash.Ausfuehrungstermin <= dateMaxThisYear);

						if (veranstalter != null) { gewaehlteTermine = gewaehlteTermine.Where(c => c.VeranstalterAdresse == veranstalter); }
						unverarbeitetInsgesamt = gewaehlteTermine.Count();
						if (gewaehlteTermine.Any())
						{
							dateMin = gewaehlteTermine.Min(x => x.Ausfuehrungstermin);
							dateMax = gewaehlteTermine.Max(x => x.Ausfuehrungstermin);
						}
					}
					labelControl1.Text = "<b>erster Tag: </b> " + dateMinThisYear.ToShortDateString() + "</br></br><b>letzter Tag: </b>" + dateMaxThisYear.ToShortDateString() + "</br></br><b>unverarbeitete Buchungen: </b>" + unverarbeitetInsgesamt.ToString();
				}
			}
		}
		#endregion

		private void Create_Buchungsstapel(object sender, EventArgs e)
		{
			// Both flags must be set; otherwise only a message is shown and nothing is created.
			if (!bmdEinstellungenVorhanden || !kontenrahmenVorhanden)
			{
				MessageBox.Show(TLS_ErstGrundlagendatenerstellen);
			}
			else
			{
				// Clears aktuellerMonat before building. The batch is then saved through the save
				// button's handler, so it is created before it is stored, and the finished message
				// comes after both.
				aktuellerMonat = false;
				createBuchungsstapel(true);
				btnBuchungsstapelSpeichern_Click(this, EventArgs.Empty);
				MessageBox.Show(TLS_Verarbeitungbeendet);
			}
		}
	}
}
