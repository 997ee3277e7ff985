/*
 * Draws measured values as circles over coloured tolerance bands into a bitmap, saves it as a
 * temporary image file and shows that file as the control's stretched background; CGraphHost
 * stacks several such graphs in a one-column table, each under its own label row. A caller builds
 * the rows with IntializeComponent, gives each graph a series name and limits with AddSeries,
 * supplies values with AddSeriesPointY and then redraws through UpdateAllGraphics or
 * UpdateSeriesGraphic. A redraw runs UpdateDialog, then GenerateTestGraphic, then SaveBitmap.
 * GenerateTestGraphic sets the scale fields that the pixel conversion helpers read. Each drawn
 * point gets a small invisible picture box carrying a tooltip, and clicks on it are forwarded to
 * the handler the host passed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Service
{
    internal class CServiceTestGraph : UserControl
    {
        /// <summary>
        /// The numeric values double as indices into m_bBrushes, and GetBrushForPoint returns them
        /// cast to int for that lookup.
        /// </summary>
        enum eBrushes { eBrushRed = 0, eBrushYellow = 1, eBrushGreen = 2  };

       private string m_SeriesName;

       /// <summary>
       /// Stays null until SetValY; a null or empty array gives a plain white bitmap with no bands.
       /// </summary>
       private double[] m_valsY;
       /// <summary>
       /// Index 0 is the lower and index 1 the upper bound, as UpdateDialog reads them; the good
       /// range is expected to lie inside the bad range.
       /// </summary>
       private double[] m_LimitsYGood;
       private double[] m_LimitsYBad;
       /// <summary>
       /// One shared handler, invoked from ToolTipClicked with the clicked picture box as sender.
       /// </summary>
       private System.EventHandler m_ClickEventHandler;

       private Color cGreen;
       private Color cYellow;
       private Color cRed;

       /// <summary>
       /// Owned by the control and disposed in Dispose; GenerateTestGraphic borrows them without
       /// disposing.
       /// </summary>
       private Brush[] m_bBrushes;

       /// <summary>
       /// Path of the last saved bitmap, empty until the first save, so DeleteBitmap does nothing
       /// before then.
       /// </summary>
       private string m_BitmapName;

       /// <summary>
       /// Point radius converted to value units, cached by GetYPosToScreen; -1 marks it as not yet
       /// computed.
       /// </summary>
       private double m_dRadiusRange;
       /// <summary>
       /// Pixels per value unit, recomputed on every drawing with values.
       /// </summary>
       private double m_dYResolution;

       /// <summary>
       /// Value shown at the top pixel row, which GetScreenPosToYValD uses as its origin.
       /// </summary>
       private double m_yHighVal;
       private double m_yLowVal;

       /// <summary>
       /// Half of the 10 pixel circle size, so subtracting it centres a circle on its value.
       /// </summary>
       private static int m_RadiusPixel = 5;

       private int[] m_valsX;
       private ToolTip m_ToolTip;

       public CServiceTestGraph()
       {
          m_valsY = null;
          m_valsX = null;
          m_ClickEventHandler = null;

          m_BitmapName = string.Empty;
          m_dYResolution = 1;
          // -1 forces the radius to be computed against the current resolution on first use.
          m_dRadiusRange = -1;
          
          cGreen = Color.FromArgb(128, 255, 128);
          cYellow = Color.FromArgb(255, 255, 192);
          cRed = Color.FromArgb(255, 128, 128);

          m_bBrushes = new Brush[3];  //Anzahl vorhandener Brushes
          m_bBrushes[(int)eBrushes.eBrushRed] = new SolidBrush(cRed); 
          m_bBrushes[(int)eBrushes.eBrushYellow] = new SolidBrush(cYellow); 
          m_bBrushes[(int)eBrushes.eBrushGreen] = new SolidBrush(cGreen); 

          // Must run after the brushes are set up; it also creates the tooltip that Dispose and
          // GenerateButton rely on.
          InitializeComponent();
       }

       /// <summary>
       /// SetLimits must have been called with arrays of at least two elements before this runs,
       /// since both are indexed directly.
       /// </summary>
       public void UpdateDialog()
       {
          // The bitmap matches the control's current size, so a redraw after a resize fills it
          // without scaling.
          Size bmSize = this.Size;

          string sFileName = GenerateTestGraphic(bmSize, m_LimitsYGood[0], m_LimitsYGood[1], m_LimitsYBad[0], m_LimitsYBad[1], m_valsY);

          // Image.FromFile keeps the file open while the image lives, which is why DeleteBitmap
          // disposes the background image before deleting the file.
          this.BackgroundImage = Image.FromFile(sFileName);
       }

       public void ShowControls(bool bShow)
       {
          // Hiding the control while every child is toggled and showing it again afterwards makes
          // the change appear in one repaint.
          this.Visible = false;
          for (int i = Controls.Count-1; i >= 0 ; i--)
              Controls[i].Visible = bShow;
          this.Visible = true;
       }

       //----------------------------------------------------------------------
       /// <summary> 
       /// Clean up any resources being used.
       /// </summary>
       /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
       protected override void Dispose(bool disposing)
       {
           if (disposing)
           {
               // Removes the temp bitmap file and releases the tooltip and brushes when the control is disposed.
               DeleteBitmap();
               // Safe to call unguarded because the constructor always runs InitializeComponent.
               m_ToolTip.Dispose();
               foreach (Brush brush in m_bBrushes)
                   brush.Dispose();
           }

           base.Dispose(disposing);
       }
       //----------------------------------------------------------------------
       public void SetClickDelegate(System.EventHandler EventHandler)
       {
           // Replaces any earlier handler rather than adding to it.
           this.m_ClickEventHandler = EventHandler;
       }
       public void SetSeriesName(string sSeriesName)
       {
           // The name is the key GetGraphByName matches against.
           this.m_SeriesName = sSeriesName;
       }
       public string GetSeriesName()
       {
           return this.m_SeriesName;
       }
       public void SetValY(double[] valsY)
       {
           // The array is kept by reference, so later changes by the caller show up on the next
           // redraw.
           this.m_valsY = valsY;
       }
       public void SetLimits(double[] aLimitsYGood, double[] aLimitsYBad)
       {
           this.m_LimitsYGood = aLimitsYGood;
           this.m_LimitsYBad = aLimitsYBad;
       }

       /// <summary>
       /// Tooltip delays are in milliseconds: shown after 300, hidden after 5000, even when the
       /// form is inactive.
       /// </summary>
       protected void InitializeComponent()
       {
           this.m_ToolTip = new System.Windows.Forms.ToolTip();

           this.SuspendLayout();
           
           this.m_ToolTip.AutoPopDelay = 5000;
           this.m_ToolTip.InitialDelay = 300;
           this.m_ToolTip.ReshowDelay = 100;
           this.m_ToolTip.ShowAlways = true;
           this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
           this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
           this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
           this.Name = "TestGraph";
           this.Size = new System.Drawing.Size(310, 150);
           this.ResumeLayout(false);
       }

       /// <summary>
       /// Releases the current background image and deletes its file; any exception is swallowed so
       /// a locked or already missing file never stops a redraw.
       /// </summary>
       protected void DeleteBitmap()
       {
          try
          {
             if (!string.IsNullOrEmpty(m_BitmapName))
             {
                if (this.BackgroundImage != null)
                {
                    this.BackgroundImage.Dispose();
                    this.BackgroundImage = null;
                }
                File.Delete(m_BitmapName);
             }
          }
          catch (Exception)
          {
          }
       }

       /// <summary>
       /// Writes the bitmap under a fresh temporary name ending in .png when possible and returns
       /// that path for UpdateDialog to load.
       /// </summary>
       protected string SaveBitmap(Bitmap bm)
       {
          this.DeleteBitmap();

          // GetTempFileName creates an empty file with a unique name; it is renamed to add the
          // .png extension.
          string fileName = Path.GetTempFileName();
          m_BitmapName = fileName + ".png";
          try
          {
             File.Move(fileName, m_BitmapName); 
          }
          catch (Exception)
          {
            // If the rename fails, the empty temporary file itself is overwritten by the save
            // below.
            m_BitmapName = fileName;
          }

          // A failed save is passed on, so the caller never loads an empty file.
          bm.Save(m_BitmapName);

          return m_BitmapName;
       }

      /// <summary>
      /// Plain value to pixel mapping with no radius offset, used for band heights and label
      /// positions.
      /// </summary>
      protected int GetYPosToScreen(double yStartVal, double yVal)
      {
         return this.GetYPosToScreen(yStartVal, yVal, false);
      }

       /// <summary>
       /// Returns resolution*(start-val-radius) rounded to the nearest pixel for non-negative
       /// results; with resolution 2, start 10 and val 4 this gives 12, and with the radius offset
       /// 5/2=2.5 it gives (int)(7+0.5)=7, the top of a circle centred on the value.
       /// </summary>
       protected int GetYPosToScreen(double yStartVal, double yVal, bool bReduceHalfResolution)
       {
           double lRadius = 0;
           if (bReduceHalfResolution)
           {
               // Cached on first use; GenerateTestGraphic resets it to -1 whenever the resolution
               // changes.
               if (m_dRadiusRange < 0)
                   m_dRadiusRange = m_RadiusPixel / m_dYResolution;

               lRadius = m_dRadiusRange;
           }
           return  (int)(m_dYResolution * (yStartVal - yVal - lRadius) + 0.5);
       }
       //----------------------------------------------------------------------
       protected double GetScreenPosToYValD(int yPosScreen)
       {
          // Inverse of the pixel mapping: with m_yHighVal 9.6 and resolution 10, pixel 20 maps
          // back to 7.6.
          return m_yHighVal - (yPosScreen / m_dYResolution);
       }
       //----------------------------------------------------------------------
       //bMax = true wird das Max berechnet , bMax=0 Min
       protected double GetMinMax(bool bMax, double [] valsY)
       {
          if (valsY != null)
          {
              if (valsY.Length != 0)
              {
                  double dVal;
                  int iMinMaxPos = 0;

                  for (int i = 0; i < valsY.Length; i++)
                  {
                      dVal = valsY[i];
                      //wird zurzeit die Max. bzw. Min. Position bestimmt
                      if (bMax)
                      {
                          if (dVal > valsY[iMinMaxPos])
                              iMinMaxPos = i;
                      }
                      else
                      {
                          if (dVal < valsY[iMinMaxPos])
                              iMinMaxPos = i;
                      }
                  }

                  return valsY[iMinMaxPos];
              }
          }
          // Reached only for a null or empty array.
          throw new ArgumentException("Fehlender Parameter");
       }

       //----------------------------------------------------------------------
       protected double GetMinArray(double[] valsY)
       {
          return GetMinMax(false, valsY);
       }

       //----------------------------------------------------------------------
       protected double GetMaxArray(double[] valsY)
       {
          return GetMinMax(true, valsY);
       }
       //----------------------------------------------------------------------
       protected int GetBrushForPoint(double val, double minGood, double maxGood, double minBad, double maxBad)
       {
           eBrushes bRetBrushe = eBrushes.eBrushGreen;

           //Prüfung ob im Fehlerbereich
           if ((val < minBad) || (val > maxBad))
               bRetBrushe = eBrushes.eBrushRed;
           else
           {
               //Prüfung ob im Warnbereich
               if ((val < minGood) || (val > maxGood))
                   bRetBrushe = eBrushes.eBrushYellow;
           }

           return (int)bRetBrushe;
       }
       //----------------------------------------------------------------------    
       protected string GenerateTestGraphic(Size bmSize, double minGood, double maxGood, double minBad, double maxBad, double [] vals)
       {
          Bitmap bm = new Bitmap(bmSize.Width, bmSize.Height);
          Graphics g = Graphics.FromImage(bm);
          Brush brushRed;
          Brush brushYellow;
          Brush brushGreen;
          g.Clear(Color.White);

          // Without values only a white bitmap is saved, and tooltip boxes from an earlier drawing
          // are left as they were.
          if (vals != null && vals.Length > 0)
          {
              double dOverAllmaxVal, dOverAllminVal;
              Brush brushPoint = null;

              double minVal;
              double maxVal;
              int p0y;
              int p1y;
              int p2y;
              int p3y;
              int p4y;
              int iyPos;

              Pen sgPen = new Pen(Color.Black, 3);
              int ixPos;

              brushRed = m_bBrushes[(int)eBrushes.eBrushRed]; 
              brushYellow = m_bBrushes[(int)eBrushes.eBrushYellow];
              brushGreen = m_bBrushes[(int)eBrushes.eBrushGreen];

              dOverAllmaxVal = GetMaxArray(vals); //Werte auf MaxBadTime prüfen
              dOverAllminVal = GetMinArray(vals); //Werte auf MinBadTime prüfen

              // Widening the range to the extreme values keeps every point on the bitmap even when
              // it lies outside the bad limits.
              if (dOverAllmaxVal > maxBad)
                  maxVal = dOverAllmaxVal;
              else
                  maxVal = maxBad;

              if (dOverAllminVal < minBad)
                  minVal = dOverAllminVal;
              else
                  minVal = minBad;

              double dVallength = maxVal - minVal; //Gesamtlänge Messwerte

              // Example: minBad 0 and maxBad 9.2 on a 100 pixel height give 9.2/0.92=10 units, 10
              // px per unit, a 0.4 margin each side and a visible range of -0.4 to 9.6.
              double dRangelength = dVallength * 100 / 92; // Gesamtlänge mit Rand oben/unten (-8% des (Totalmaxval-Totalminval))

              m_dYResolution = bmSize.Height / dRangelength;
              // The cached radius was computed for the old resolution and must be discarded.
              m_dRadiusRange = -1;
              double dRangehalf = (dRangelength - dVallength) / 2;
              maxVal = dRangehalf + maxVal; //Obere Grenze hinzufügen zu max Wert
              m_yHighVal = maxVal;

              minVal = minVal - dRangehalf; //Untere Grenze hinzufügen zu min Wert
              m_yLowVal = minVal;

              /* Zeichnung von oben nach unten
              *   |--Toleranz nach oben MaxBad ------------------------------|
              *   |     ---------------------------------------------------|
              *   |     |     ---------------------------------------------|
              *   |     |     |   |-----|             *                   -|
              *   |     |     |   |MinGood            Messwert
              *   |     |     ---------------------------------------------|
              *   |     |---------------------------------------------------|
              *   |-------------------------------------------------Tol. nach unten -|
              * 
              */

              p0y = GetYPosToScreen(maxVal, maxBad);
              // Each value is a band height in pixels, not a position, and the fills below stack
              // them by summing.
              p1y = GetYPosToScreen(maxBad, maxGood);
              p2y = GetYPosToScreen(maxGood, minGood);
              p3y = GetYPosToScreen(minGood, minBad);
              p4y = GetYPosToScreen(minBad, minVal);

              // The top band runs from pixel 0 down to maxBad.
              g.FillRectangle(brushRed, 0, 0, this.Width, p0y);

              g.FillRectangle(brushYellow, 0, p0y, this.Width, p1y);
              iyPos = p1y + p0y;
              g.FillRectangle(brushGreen, 0, iyPos, this.Width, p2y);

              iyPos = iyPos + p2y; //MaxGood intervall(0)+MinGood Intervall(1)
              g.FillRectangle(brushYellow, 0, iyPos, this.Width, p3y);

              g.FillRectangle(brushRed, 0, iyPos + p3y, this.Width, p4y);

              // Each label sits 12 pixels above its boundary line, measured from the top of the
              // visible range.
              int txt1ypos = GetYPosToScreen(maxVal, maxBad) - 12;
              DrawString(g, 1, txt1ypos, string.Format("{0:0.000}", maxBad), 8);

              int txt2ypos = GetYPosToScreen(maxVal, maxGood) - 12;
              DrawString(g, 1, txt2ypos, string.Format("{0:0.000}", maxGood), 8);

              int txt3ypos = GetYPosToScreen(maxVal, minGood) - 12;
              DrawString(g, 1, txt3ypos, string.Format("{0:0.000}", minGood), 8);

              int txt4ypos = GetYPosToScreen(maxVal, minBad) - 12;
              DrawString(g, 1, txt4ypos, string.Format("{0:0.000}", minBad), 8);

              // Rebuilt on every drawing, one x position per value.
              m_valsX = new int[vals.Length];

              // Integer division spreads points evenly with the first one half a step in: width
              // 310 and 4 values give step 77 and x 38, 115, 192, 269; with more values than
              // pixels the step is 0 and all points land at x 0.
              int lDiff = bmSize.Width / vals.Length;
              ixPos = lDiff / 2;

              for (int i = 0; i < vals.Length; i++)
              {
                  double val = vals[i];
                  // y is the top edge of the 10 by 10 circle, shifted up by the radius so the
                  // circle is centred on the value.
                  int y = GetYPosToScreen(maxVal, val, true);

                  m_valsX[i] = ixPos;
                  // The fill colour follows the same band test as the background, so a point's
                  // colour matches the band it lies in.
                  brushPoint = m_bBrushes[this.GetBrushForPoint(val, minGood, maxGood, minBad, maxBad)];
                  g.FillEllipse(brushPoint, m_valsX[i], y, 10, 10);
                  g.DrawEllipse(sgPen, m_valsX[i], y, 10, 10);
                  //Tooltip erzeugen
                  this.GenerateButton(i + 1, val, m_valsX[i], y, 10, 10);

                  ixPos += lDiff;
              }
              sgPen.Dispose();
          }

          // The bitmap is saved before the graphics object and bitmap are disposed.
          string sFileName = SaveBitmap(bm);
          g.Dispose();
          bm.Dispose();

          return sFileName;
       }
       //----------------------------------------------------------------------

       protected void GenerateButton(int iMessPoint, double val, int x, int y, int width, int height)
       {
          // The name is the lookup key, so one picture box exists per point number across redraws.
          string csButtonToolTipName = "ToolTip_For_Point_" + iMessPoint;
          PictureBox mButton;
          // Boxes are looked up by name, so repeated redraws reuse one box per point number
          // instead of adding new controls. The tooltip text is set again on every redraw.
          if (Controls.ContainsKey(csButtonToolTipName))
          {
              mButton = Controls[csButtonToolTipName] as PictureBox;
              // Hidden while it is moved so it does not show at its old position.
              mButton.Visible = false;
          }
          else
          {
              mButton = new PictureBox();
              mButton.Name = csButtonToolTipName;

              // The point number in Tag lets the click handler tell which point was clicked, since
              // the sender is this picture box.
              mButton.Tag = iMessPoint;
              mButton.Visible = false;
              mButton.Click += new EventHandler(this.ToolTipClicked);
              this.Controls.Add(mButton);
              mButton.Parent = this;

              // Transparent so the drawn circle stays visible beneath the clickable box.
              mButton.BackColor = Color.Transparent;
          }

          // Rebuilt on every call so the tooltip shows the current value for that point number.
          string ctooltextFormat = "  TestNr: " + iMessPoint + ", Messwert: " + string.Format("{0:0.000}", val);
          m_ToolTip.SetToolTip(mButton, ctooltextFormat);

          mButton.Location = new Point(x, y);
          mButton.Size = new Size(width, height);
          mButton.Visible = true;
       }
       //----------------------------------------------------------------------
       protected void DrawString(Graphics g, int xPos, int yPos, string drawString, int iSizeText)
       {
           // Font and brush are created per call and disposed right after drawing.
           Font FontText = new Font("Arial", iSizeText);
           SolidBrush drawBrush = new SolidBrush(Color.Black);
           g.DrawString(drawString, FontText, drawBrush, xPos, yPos);
           FontText.Dispose();
           drawBrush.Dispose();
       }

       /*************************************************************
        * Private methods - event handling
        *************************************************************/
       protected void ToolTipClicked(object sender, System.EventArgs args)
       {
           // Clicks are ignored until SetClickDelegate has supplied a handler.
           if (this.m_ClickEventHandler != null)
               this.m_ClickEventHandler(sender, args);
       }
    }

    /**********************Klasse Diagramm Host*********************/
    internal class CGraphHost : UserControl
    {

       /// <summary>
       /// Name of the table, used by GetTable to find it among the host's controls.
       /// </summary>
       private static string m_csTableName = "myTableName";

       public CGraphHost()
       {
       }
       //----------------------------------------------------------------------
       public void IntializeComponent(int nrGraphs, System.EventHandler clickEventHandler_ToolTipButton)
       {
           // Graph rows share the height equally: 4 graphs get 25% each after the fixed 20 pixel
           // label rows.
           float graph_height = 100.0f / nrGraphs;

           TableLayoutPanel MyTable = new TableLayoutPanel();
           MyTable.SuspendLayout();
           this.SuspendLayout();

           MyTable.Name = m_csTableName;
           MyTable.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
           MyTable.Dock = DockStyle.Fill;
           MyTable.Location = new System.Drawing.Point(0, 0);
           MyTable.Margin = new System.Windows.Forms.Padding(0);
           MyTable.ColumnCount = 1;
           MyTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F));  //only one column
           //text has fixed height 20pixel, graph has free height
           MyTable.RowCount = nrGraphs * 2;
           // Graph i gets a label in row 2i and its graph in row 2i+1; since they are added in
           // that order, AddSeries can reach them by control index.
           for (int i = 0; i < nrGraphs; i++)
           {
               Label MyLabel = new Label();
               MyLabel.AutoSize = true;
               MyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               MyLabel.Location = new System.Drawing.Point(3, 0);
               MyLabel.Name = "GraphLabel" + i;
               MyLabel.Size = new System.Drawing.Size(58, 13);
               MyLabel.Text = "Label1";

               MyTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20.0F));
               MyTable.Controls.Add(MyLabel, 0, i * 2);

               MyTable.RowStyles.Add(new RowStyle(SizeType.Percent, graph_height));

               CServiceTestGraph MyTG = new CServiceTestGraph();
               MyTG.Name = "Graph" + i;
               MyTG.Dock = DockStyle.Fill;
               // Every graph forwards clicks to the same handler, so the handler distinguishes
               // points by the sender's Tag.
               MyTG.SetClickDelegate(clickEventHandler_ToolTipButton);

               MyTable.Controls.Add(MyTG, 0, i * 2 + 1);
           }


           MyTable.Dock = System.Windows.Forms.DockStyle.Fill;
           this.Dock = System.Windows.Forms.DockStyle.Fill;
           this.Controls.Add(MyTable);
           MyTable.ResumeLayout(false);
           MyTable.PerformLayout();
           this.ResumeLayout(false);
       }

       //----------------------------------------------------------------------
       public void HideAllToolTipControls()
       {
           // Null until IntializeComponent has added the table, in which case nothing happens.
           TableLayoutPanel MyTable = this.GetTable();
           if (MyTable != null)
           {
               // Hiding the table during the loop lets all graphs change in one repaint; labels
               // are skipped by the type check.
               MyTable.Visible = false;
               for (int i = 0; i < MyTable.Controls.Count; i++)
               {
                   CServiceTestGraph objGraph = MyTable.Controls[i] as CServiceTestGraph;
                   if (objGraph != null)
                       objGraph.ShowControls(false);
               }
               MyTable.Visible = true;
           }
       }
       //----------------------------------------------------------------------
       public void UpdateAllGraphics()
       {
           TableLayoutPanel MyTable = this.GetTable();
           if (MyTable != null)
           {
               MyTable.Visible = false;
               for (int i = 0; i < MyTable.Controls.Count; i++)
               {
                   CServiceTestGraph objGraph = MyTable.Controls[i] as CServiceTestGraph;
                   if (objGraph != null)
                       objGraph.UpdateDialog();
               }
               MyTable.Visible = true;
           }
       }
      //----------------------------------------------------------------------

       public void UpdateSeriesGraphic(string seriesName)
       {
           CServiceTestGraph MyGraph = this.GetGraphByName(seriesName);

           if (MyGraph != null)
           {
               object[] argFalse = { false };
               // Tooltip boxes are hidden before the redraw, so only the boxes GenerateButton
               // shows again for the new values stay visible.
               CInvokationHelper.InvokeMethodCtrl(MyGraph, "ShowControls", argFalse);
               object[] argEmpty = { };
               CInvokationHelper.InvokeMethodCtrl(MyGraph, "UpdateDialog", argEmpty);
           }
       }

       //----------------------------------------------------------------------
       public void AddSeries(int iGraphIdx, string sNameSeries, double[] valsLimitsYGood, double[] valsLimitsYBad)
       {
           TableLayoutPanel MyTable = this.GetTable();
           if (MyTable != null)
           {
               // Label and graph indices follow the creation order: graph index 2 maps to label 4
               // and graph 5.
               int iControlIdx = iGraphIdx * 2;

               // An index beyond the created graphs is ignored without error.
               if (iControlIdx + 1 < MyTable.Controls.Count)
               {
                   Label lableCntrl = MyTable.Controls[iControlIdx] as Label;
                   if (lableCntrl != null)
                       lableCntrl.Text = sNameSeries;

                   CServiceTestGraph MyGraph = MyTable.Controls[iControlIdx + 1] as CServiceTestGraph;
                   if (MyGraph != null)
                   {
                       MyGraph.SetSeriesName(sNameSeries);
                       MyGraph.SetLimits(valsLimitsYGood, valsLimitsYBad);
                   }
               }
           }
       }

       //----------------------------------------------------------------------
       public void AddSeriesPointY(string sNameSeries, double[] valsY)
       {
           // Values go to the first graph whose series name matches; an unknown name is ignored.
           CServiceTestGraph MyGraph = this.GetGraphByName(sNameSeries);
           if (MyGraph != null)
               MyGraph.SetValY(valsY);
       }


       /*************************************************************
        * Private methods - event handling
        *************************************************************/
       protected void OnControlLoad(System.Object sender, System.EventArgs args)
       {
       }
       //----------------------------------------------------------------------
       protected TableLayoutPanel GetTable()
       {
           // Returns null before IntializeComponent has run.
           if (this.Controls.ContainsKey(m_csTableName) == false)
               return null;

           return this.Controls[this.Controls.IndexOfKey(m_csTableName)] as TableLayoutPanel;
       }
       //----------------------------------------------------------------------
       protected CServiceTestGraph GetGraphByName(string sSeriesName)
       {
           TableLayoutPanel MyTable = this.GetTable();
           if (MyTable != null)
           {
               for (int i = 0; i < MyTable.Controls.Count; i++)
               {
                   CServiceTestGraph MyTestGraph = MyTable.Controls[i] as CServiceTestGraph;
                   // The first match wins, so a second graph with the same series name cannot be
                   // reached here; graphs without a name match a null argument.
                   if ((MyTestGraph != null) && (MyTestGraph.GetSeriesName() == sSeriesName))
                       return MyTestGraph;
               }
           }

           return null;
       }

    }
}
