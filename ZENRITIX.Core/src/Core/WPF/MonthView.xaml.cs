/*
 * Shows one labelled cell per day of a month, arranged in week rows, with today's cell
 * highlighted. The constructor selects the first day of the current month. BuildCalendarUI runs on
 * first load, or whenever MonthAppointments is assigned. Each build clears the grid, adds row
 * definitions, writes the month label, and fills WeekOfDays rows with DayBox cells. Each day
 * receives an "Inspection" entry with a one in ten random chance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;

namespace ZENRITIX.Core.WPF
{
    /// <summary>
    /// Interaction logic for MonthView.xaml
    /// </summary>
    public partial class MonthView : UserControl
    {
        CultureInfo cultureInfo;
        DateTimeFormatInfo dateTimeFormatInfo;
        string[] monthNames;
        List<Appointment> monthAppointments;

        /// <summary>
        /// A single generator lives for the control's lifetime, so each rebuild places the random
        /// entries anew.
        /// </summary>
        Random random;

        public MonthView()
        {
            // Subtracting Day-1 days gives the first of the current month and keeps the time of
            // day; for example, the 17th minus 16 days is the 1st.
            displayStartDate = DateTime.Now.AddDays((-1 * (DateTime.Now.Day-1)));
            // A culture built from the UI culture's identifier.
            cultureInfo = new CultureInfo(CultureInfo.CurrentUICulture.LCID);
            random = new Random();

            InitializeComponent();

            this.Loaded += new RoutedEventHandler(MonthView_Loaded);

            displayMonth = displayStartDate.Month;
            displayYear = displayStartDate.Year;

            GetMonthNames();
        }

        void MonthView_Loaded(object sender, RoutedEventArgs e)
        {
            // A build here happens only if assigning MonthAppointments has not already built the
            // grid.
            if (monthAppointments == null)
            {
                BuildCalendarUI();
            }
        }

        DateTime displayStartDate;

        public DateTime DisplayStartDate
        {
            get { return displayStartDate; }
            // This updates only the month and year without rebuilding. BuildCalendarUI uses this
            // date's weekday as the first day's weekday, so the date should be the 1st.
            set 
            { 
                displayStartDate = value;
                displayMonth = displayStartDate.Month;
                displayYear = displayStartDate.Year;
            }
        }

        int displayMonth;
        int displayYear;

        public List<Appointment> MonthAppointments
        {
            get { return monthAppointments; }
            set 
            { 
                monthAppointments = value;
                BuildCalendarUI();
            }
        }

        void GetMonthNames()
        {
            // A newly constructed DateTimeFormatInfo is culture-invariant, so the month names are
            // English whatever cultureInfo is; the month index runs from 0 to 11.
            dateTimeFormatInfo = new DateTimeFormatInfo();
            monthNames = dateTimeFormatInfo.MonthNames;
        }

        public void BuildCalendarUI()
        {
            int daysInMonth = DateTime.DaysInMonth(displayStartDate.Year, displayStartDate.Month);
            // Sunday is 0, so a month starting on a Wednesday has 3 empty cells before day 1.
            int dayOffset = (int)displayStartDate.DayOfWeek;
            int weekNum = 0;

            WeekOfDays currentWeek = new WeekOfDays();
            
            MonthViewGrid.Children.Clear();

            AddRowsToMonthGrid(daysInMonth, dayOffset);

            //"Update" the label to be the selected month, i.e January 
            MonthYearLabel.Content = string.Format("{0} {1}", monthNames[displayMonth - 1], displayYear);

            for (int i = 0; i < daysInMonth; i++)
            {
                if (i != 0)
                {
                    // A new week starts when the day's grid position is a multiple of 7; with
                    // offset 3, i of 4 (the 5th, a Sunday) closes the first row.
                    if ((i + dayOffset) % 7 == 0)
                    {
                        Grid.SetRow(currentWeek, weekNum);
                        this.MonthViewGrid.Children.Add(currentWeek);
                        currentWeek = new WeekOfDays();
                        weekNum++;
                    }
                }

                DayBox dayBox = new DayBox();
                dayBox.DayNumberLabel.Content = (i + 1).ToString();
                // The Tag holds the zero-based day index, so the 1st is stored as 0.
                dayBox.Tag = i; // store current day in tag;

                DateTime today = DateTime.Now;

                // Only the cell matching today's date in the displayed month and year is
                // highlighted.
                if (today.Year == displayYear && today.Month == displayMonth && today.Day == i+1)
                {
                    // TryFindResource returns null when MainOrange is not found, and the header is
                    // then left with no background.
                    dayBox.DayLabelRowBorder.Background = (SolidColorBrush)dayBox.TryFindResource("MainOrange");
                    dayBox.DayAppointmentsStack.Background = Brushes.Wheat;
                }

                if (random.Next(10) == 0)
                {
                    Appointment apmt = new Appointment();
                    apmt.DisplayText.Text = "Inspection";
                    dayBox.DayAppointmentsStack.Children.Add(apmt);
                }

                //Get the column offset using the current dayIncrement
                Grid.SetColumn(dayBox, i - (weekNum * 7) + dayOffset + 1);
                //Add the box to the grid
                currentWeek.WeekRowGrid.Children.Add(dayBox);
            }

            // The last week, often partial, is added after the loop because no later day closes
            // it.
            Grid.SetRow(currentWeek, weekNum);
            this.MonthViewGrid.Children.Add(currentWeek);
        }

        /// <summary>
        /// Builds the appropriate number of rows for the grid to draw all of the days contained in the month
        /// </summary>
        /// <param name="daysInMonth">Number of days in the month/grid</param>
        /// <param name="offsetDays">The day that the first day of the month starts on</param>
        private void AddRowsToMonthGrid(int daysInMonth, int offsetDays)
        {
            MonthViewGrid.RowDefinitions.Clear();
            // Every row uses the same star weight, so the rows share the height evenly; 60 matters
            // only relative to the other rows.
            GridLength gridLength = new GridLength(60, GridUnitType.Star);

            // Computed as 8 minus the last day's weekday; for example, a 31-day month starting on
            // a Wednesday ends on a Friday (5), which gives 3.
            int overflowDaysAtEnd = 7 - (int)(displayStartDate.AddDays(daysInMonth - 1).DayOfWeek) + 1;

            // With those numbers, (31 + 3 + 3) / 7 in integer division gives 5 rows, which is
            // enough for 34 filled cells.
            for (int i = 0; i < (daysInMonth + offsetDays + overflowDaysAtEnd) / 7; i++)
            {
                RowDefinition newRow = new RowDefinition();
                newRow.Height = gridLength;
                MonthViewGrid.RowDefinitions.Add(newRow);
            }
        }
    }
}
