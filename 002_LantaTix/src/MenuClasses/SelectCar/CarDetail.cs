/*
 * Gathers what the car selection screen shows for one car: a preview image path, three localized
 * caption labels and the car's motor, acceleration and speed values. Captions come from the
 * strings file of the current language, while the image and values are looked up by car number.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Data;



namespace LantaTix.MenuClasses.SelectCar
{
    public class CarDetail
    {
        #region Properties

        public string ImageCarPreviewUri { get; set; }
        public string Motor { get; set; }
        public string Acc { get; set; }
        public string Speed { get; set; }
        public string MotorValue { get; set; }
        public string AccValue { get; set; }
        public string SpeedValue { get; set; }

        #endregion

        #region Methods

        public static CarDetail GetCarDetail(int carNo)
        {
            XDocument doc;
            doc = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");

            // The three captions below are the same for every car; only the image path and the
            // values depend on carNo.
            var carDetail = new CarDetail();
            carDetail.ImageCarPreviewUri = Constants.GetImageCarPreviewUri(carNo);

            //motor
            carDetail.Motor =
                (from t in doc.Descendants("string")
                 where t.Attribute("name").Value == "l_car_motor"
                 select t.Value).
                FirstOrDefault();

            //speed
            carDetail.Speed =
                (from t in doc.Descendants("string")
                 where t.Attribute("name").Value == "l_car_speed"
                 select t.Value).
                FirstOrDefault();
            //acceleration
            carDetail.Acc =
                (from t in doc.Descendants("string")
                 where t.Attribute("name").Value == "l_car_acceleration"
                 select t.Value).
                FirstOrDefault();

            // Each value is fetched with the same car number as the preview image, so all parts of
            // the result describe one car.
            carDetail.MotorValue = Constants.GetMotorValue(carNo);
            carDetail.AccValue = Constants.GetAccValue(carNo);
            carDetail.SpeedValue = Constants.GetSpeedValue(carNo);

            return carDetail;
        }

        public CarDetail()
        {
        }
        #endregion

    }
}
