/*
 * Smooths a signal: each output moves 1/filterLength of the way from the last output toward the
 * new input, starting from 0. With length 3, inputs of 3 and 3 give 1, then about 1.667.
 */
using UnityEngine;

public class GenericDiscreteFilter {
    private float valueFiltered;
    private float controlError;

    private int filterLength = 3;

    public GenericDiscreteFilter(int filterLength) {
        this.filterLength = filterLength;
    }

    public float CalculateOutput(float inputValue) {
        valueFiltered = (inputValue + valueFiltered * (filterLength - 1)) / filterLength;

        return valueFiltered;
    }
}
