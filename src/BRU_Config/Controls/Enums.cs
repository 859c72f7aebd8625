namespace BRU_Config.Controls
{
    /// <summary>
    /// Тип раздела и шлейфа. None идет первым: это значение по умолчанию у новых элементов,
    /// SaveData пишет тип одним байтом.
    /// </summary>
    public enum EТипРаздела
    {
        None,
        пожарный,
        охранный
    }

    /// <summary>
    /// Как вводится задержка реле: секундами или минутами и секундами.
    /// </summary>
    public enum E_РежимВводаЗадержки
    {
        секунды,
        минуты
    }

    /// <summary>
    /// Элемент списков типов групп ШС в окне БРУ.
    /// </summary>
    public class ТипГруппыШС
    {
        public EТипРаздела ТипГруппы { get; set; }

        public override string ToString()
        {
            return ТипГруппы.ToString();
        }
    }
}
